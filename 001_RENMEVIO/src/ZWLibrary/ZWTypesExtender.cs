using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace ZWLibrary
{
    // Small helpers on ZWCAD's points, boxes and id collections.
    public static class ZWTypesExtender
    {
        public static Point2d As2D(this Point3d p) => new Point2d(p.X, p.Y);

        public static Point3d As3D(this Point2d p) => new Point3d(p.X, p.Y, 0);

        public static double Width(this Extents3d e) => e.MaxPoint.X - e.MinPoint.X;

        public static double Height(this Extents3d e) => e.MaxPoint.Y - e.MinPoint.Y;

        public static Point3d Center(this Extents3d e) =>
            new Point3d((e.MinPoint.X + e.MaxPoint.X) / 2, (e.MinPoint.Y + e.MaxPoint.Y) / 2, (e.MinPoint.Z + e.MaxPoint.Z) / 2);

        // whether the point lies in the box in plan (X and Y, edges included); the drawings are flat
        public static bool Contains(this Extents3d e, Point3d p) =>
            e.MinPoint.X <= p.X && p.X <= e.MaxPoint.X && e.MinPoint.Y <= p.Y && p.Y <= e.MaxPoint.Y;

        // union of the entities' extents, read in the transaction in progress (or a short one of its own);
        // an empty box when there are no entities
        public static Extents3d GeometricExtents(this ObjectIdCollection ids) => Blocks.InTopTransaction(tr =>
        {
            Extents3d? extents = null;
            foreach (ObjectId id in ids)
            {
                if (id.IsNull || id.IsErased || !(tr.GetObject(id, OpenMode.ForRead) is Entity entity))
                    continue;
                var box = entity.GeometricExtents;
                if (extents.HasValue)
                {
                    var grown = extents.Value;
                    grown.AddExtents(box);
                    extents = grown;
                }
                else
                {
                    extents = box;
                }
            }
            return extents ?? new Extents3d();
        });

        // adds every id of source (AddRange)
        public static void Add(this ObjectIdCollection target, ObjectIdCollection source)
        {
            foreach (var id in source.Cast<ObjectId>().ToList())
                target.Add(id);
        }
    }
}
