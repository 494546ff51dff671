/*
 * Wraps a block reference used as a point and formats it for display.
 */
using RENMEVIO.Model;
using RENMEVIO.Services;

using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;

using Library;
using ZWLibrary;
using DTM.Model;

namespace RENMEVIO.Model
{
    public class RENMEVIO_Point : RENMEVIO_Entity
    {
        public RENMEVIO_Point(Entity e) : base(e) { }
        public RENMEVIO_Point(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode) { }

        /// <summary>
        /// Plain override storage; the base constructors assign through it, so entity holds the
        /// opened block reference.
        /// </summary>
        public override Entity entity { get; set; }
        public Point Position
        {
            get
            {
                return (entity as BlockReference).Position.ToDTMPoint();

            }
        }

        public override string ToString()
        {
            // entity is BlockReference.

            var point = PointBuilder.Create(entity as BlockReference, tr);
            // When PointBuilder cannot build a point from the block, the insertion position, with
            // an empty number, is shown instead.
            if (point == null) point = Position;


            return "Punkt: " + DTM.Services.PointToString.ToString(point.Value);
        }
    }
}
