/*
 * Carries data about a moved block: its document, id, name, handle and both positions.
 * Displacement is new minus old, so moving from (5,0,0) to (7,1,0) gives (2,1,0).
 */
using System;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.UI
{
    public class BlockMoveEventArgs: EventArgs
    {
        public Document Document { get; set; }
        public ObjectId BlockId { get; set; }
        public string BlockName { get; set; }
        public Point3d OldPosition { get; set; }
        public Point3d NewPosition { get; set; }

        public Vector3d Displacement => NewPosition - OldPosition;

        public Handle BlockHandle { get; set; }
    }
}
