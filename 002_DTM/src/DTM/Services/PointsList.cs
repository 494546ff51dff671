/*
 * Wraps a list of points, holding the list it is given rather than a copy. It tests whether any
 * point lies closer than a precision to a given point, by Distance or by Distance2D;
 * ByCurveAndCrossectionsKilometrage uses the Distance2D test with 0.01.
 */
using DTM.Model;
using System.Collections.Generic;

namespace DTM.Services
{
    public class PointsList : IPoints_Provider
    {
        public List<Point> Points { get; set; }

        public PointsList() {
            Points = new List<Point>();
        }
        public PointsList(List<Point> pts) {
            Points = pts;
        }

        public void Add(Point? v) {
            // A null argument throws InvalidOperationException on Value.
            Points.Add(v.Value);
        }
        public void Add(Point v) {
            Points.Add(v);
        }
        public bool GeomContains(Point px, double precision = 0.001) {
            foreach(var p in Points) {
                if (p.Distance(px)<precision) return true;
            }
            return false;
        }

        public bool GeomContains2D(Point px, double precision = 0.001) {
            foreach (var p in Points)
            {
                if (p.Distance2D(px) < precision) return true;
            }
            return false;
        }
    }
}
