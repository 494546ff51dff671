/*
 * Presents another point provider's points ordered by distance from a reference point, nearest
 * first.
 */
using DTM.Model;
using System;
using System.Collections.Generic;

namespace DTM.Services
{
    public class SortedByDistance : IPoints_Provider
    {
        IPoints_Provider allPoints;
        Point referenced;

        public SortedByDistance(IPoints_Provider pts, Point r)
        {
            allPoints = pts;
            referenced = r;
        }

        public List<Point> Points
        {
            get
            {
                // Each read sorts a new copy, so the source list is left untouched. List.Sort is
                // unstable, so points at equal distance may come in any order. Assigning Points
                // has no effect.
                if (allPoints?.Points == null) return new List<Point>();
                var re = new List<Point>(allPoints.Points);
                re.Sort((Point a, Point b) => a.Distance(referenced).CompareTo(b.Distance(referenced)));

                return re;
            }
            set { }

        }
    }
}
