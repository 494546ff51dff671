/*
 * Converts points between the CAD geometry type and the DTM model point: DTM points get an empty
 * name, Z maps to H, and 2D input gets height 0.
 */
using ZwSoft.ZwCAD.Geometry;
using ZWLibrary;

namespace DTM
{
    public static class ZWPointToPoint
    {
        public static DTM.Model.Point ToDtmPoint(Point3d p)
        {
            return new DTM.Model.Point(p.X, p.Y, p.Z, "");
        }

        public static Point3d ToZWPoint(DTM.Model.Point p)
        {
            return new Point3d(p.X, p.Y, p.H);
        }

        public static DTM.Model.Point ToDtmPoint(Point2d p)
        {
            return new DTM.Model.Point(p.X, p.Y, 0, "");
        }
    }

}
