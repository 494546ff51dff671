/*
 * Carries an inserted point block, its transaction and the DTM point the block was drawn from.
 */
using DTM.Model;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.ImportPoints
{
    public partial class PointEventArgs : EntityEventArgs
    {
        public PointEventArgs(Point p, Entity block, ref Transaction tr)
            : base(block, ref tr)
        {
            Point = p;
        }
    }
}
