/*
 * Projects given 2D positions onto a 3D axis polyline. Each result holds the distance along the
 * axis and the axis height at the projected point. The order of the input list is kept.
 */
using DTM;
using DTM.Model;
using System.Collections.Generic;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Services
{
    internal class PointsToAxisDistance : IPoints_Provider
    {
        Transaction Tr;
        ObjectId Axis;
        List<Point2d> Coordinates;

        public PointsToAxisDistance(Transaction tr, ObjectId axis, List<Point2d> coordinates)
        {
            Tr = tr;
            Axis = axis;
            Coordinates = coordinates;
        }

        public List<Point> Points
        {
            get
            {
                List<Point> result = new List<Point>();
                Polyline3d AxisPolyline = Tr.GetObject(Axis, OpenMode.ForRead) as Polyline3d;

                Coordinates.ForEach(delegate (Point2d px)
                {
                    // false means the nearest point must lie on the polyline itself, with no
                    // extension past its ends.
                    Point3d point = AxisPolyline.GetClosestPointTo(px.As3D(), false);
                    // The distance is measured along the curve from its start. For example, the
                    // projection of a point halfway along a 100-long axis gives X = 50.
                    double x = AxisPolyline.GetDistAtPoint(point);
                    // Y is the height of the axis at the projection, not the height of the input
                    // point.
                    result.Add(new DTM.Model.Point(x, point.Z, 0, ""));
                });

                return result;
            }
            set { }
        }
    }
}
