/*
 * Represents an alignment axis as an ordered polyline of Points. It gives its total length, the
 * nearest point on the line to a given point, and the distance along the line to that nearest
 * point. Both lookups are built on ProjectOnSegment, which clamps to each segment and interpolates
 * H linearly between its ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DTM.Model
{
    public class Axis : IAxis,IDTM_Item, IPoints_Provider
    {
       

        public List<Point> Points { get; set; } = new List<Point>();

        public Axis()
        {

        }

        public Axis(List<Point> coordinates)
        {
            this.Points = coordinates;
        }

        public double BaseKilometrage { get; set; }

        /// <summary>
        /// The lengths of consecutive segments are summed on each read. With fewer than two points
        /// the loop does not run and the length is 0.
        /// </summary>
        public double Length
        {
            get
            {
                double result = 0;

                for (int i = 1; i < Points.Count; i++)
                {
                    result += Points[i - 1].Distance(Points[i]);
                }

                return result;
            }
        }

        /// <summary>
        /// Two points go straight to a single projection. Otherwise every segment is projected and
        /// the nearest projection wins on strict less-than, so a tie keeps the earlier segment.
        /// Zero or one point gives null.
        /// </summary>
        public Point? GetClosestPoint(Point p)
        {
            if (Points.Count == 2) return ProjectOnSegment(Points[0], Points[1], p);

            Point? closestPoint;
            closestPoint = null;

            double closestDistanceSquared = double.MaxValue;

            for (int i = 0; i < Points.Count - 1; i++)
            {
                Point a = Points[i];
                Point b = Points[i + 1];

                Point projected = ProjectOnSegment(a, b, p);
                double distSquared = (projected - p).LengthSquared();
                if (distSquared < closestDistanceSquared)
                {
                    closestDistanceSquared = distSquared;
                    closestPoint = projected;
                }
            }

            return closestPoint;
        }
        /// <summary>
        /// t is the position of p along a→b, clamped to 0..1, and the result carries the
        /// interpolated H with an empty number. Example: a=(0,0,H10), b=(10,0,H20), p=(4,3) gives
        /// t=40/100=0.4, so the result is (4,0,H14). For p=(15,2), t=1.5 is clamped to 1, giving
        /// (10,0,H20). A segment shorter than 1e-10 returns a itself.
        /// </summary>
        private static Point ProjectOnSegment(Point a, Point b, Point p)
        {
            Point ab = b - a;
            Point ap = p - a;

            var abLenSq = ab.LengthSquared();

            if (abLenSq < 1e-20)
                return a;

            var t = ap.Dot(ab) / abLenSq;
            t = Math.Max(0.0, Math.Min(1.0, t));

            var result = a + t * ab;

            var h = a.H + t * (b.H - a.H);

            return new Point(result.X, result.Y,h, "");
        }

        /// <summary>
        /// First finds the segment with the nearest clamped projection and its fraction t, then
        /// adds the lengths of all earlier segments plus t times that segment's length. Example:
        /// axis (0,0),(10,0),(10,10) with px=(12,5). Segment 0 has squared distance 29 and segment
        /// 1 has 4, so segment 1 is chosen with t=0.5 and the result is 10+5=15. Fewer than two
        /// points returns 0.
        /// </summary>
        public double GetDistAt(Point px)
        {
            int segment = -1;
            double len = double.MaxValue;

            double t = 0;
          
            if (Points.Count < 2) return 0;

            for (int i = 0; i < Points.Count - 1; i++)
            {
                Point a = Points[i];
                Point b = Points[i + 1];

                Point p = ProjectOnSegment(a, b, px);
                Point r = p - px;
                double d = r.LengthSquared();

                if(d < len)
                {
                    len = d;
                    segment = i;

                    Point ab = b - a;
                    double abLenSq = ab.LengthSquared();

                    if (abLenSq > 1e-20)
                    {
                        t = (p - a).Dot(ab) / abLenSq;
                    }
                    else
                    {
                        t = 0.0;
                    }
                }
            }

            if (segment < 0) return 0;

            double distanceFromStart = 0;

            for (int i = 0; i < segment; i++)
            {
                var a = Points[i];
                var b = Points[i + 1];

                distanceFromStart += a.Distance(b);
            }

            var A = Points[segment];
            var B = Points[segment + 1];

            Point ABvect = B - A;
            double ABlen = Math.Sqrt(ABvect.LengthSquared());

            distanceFromStart += t * ABlen;

            return distanceFromStart;
        }
    }
}
