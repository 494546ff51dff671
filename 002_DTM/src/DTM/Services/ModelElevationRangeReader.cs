/*
 * Reports the minimum and maximum H of a point set. It also offers a variant that replaces the
 * minimum with a fixed base level.
 */
using System;
using System.Linq;
using DTM.Model;

namespace DTM.Services
{
    public class ModelElevationRangeReader : IElevationRangeReader
    {
        IPoints_Provider points;

        public ModelElevationRangeReader(IPoints_Provider pts)
        {
            points = pts;
        }

        public virtual (double, double) Range
        {
            get
            {
                // Recomputed on every read with two passes over Points. Enumerable.Min and Max
                // throw on an empty sequence.
                var min = points.Points.Min(point => point.H);
                var max = points.Points.Max(point => point.H);

                return (min, max);
            }
        }
    }

    public class ElevationWithBase : ModelElevationRangeReader
    {
        double Baselevel { get; set; }

        public ElevationWithBase(double baselevel, IPoints_Provider pts):base(pts)
        {
            Baselevel = baselevel;
        }

        public override (double, double) Range
        {
            get
            {
                var range = base.Range;
                // Keeps the real maximum and substitutes the base level for the minimum. For
                // example, H from 102.3 to 118.9 with base 100 gives (100, 118.9).
                return (Baselevel, range.Item2);               
            }  
        }
    }
}
