/*
 * Computes the kilometrage of a point along an axis. ByCurveKilometrage snaps the point onto the
 * axis and asks the axis for its distance there, and ByAxisKilometrage adds the axis base
 * kilometrage. ByCurveAndCrossectionsKilometrage first checks whether the point lies on a
 * cross-section and then measures where that cross-section meets the axis.
 */
using DTM.Model;
using System.Linq;

namespace DTM.Services {
    public class ByCurveAndCrossectionsKilometrage : ByCurveKilometrage
    {
        ICrossectionsProvider crossections;
        public ByCurveAndCrossectionsKilometrage(IAxis axis, ICrossectionsProvider crossections) :base(axis) { 
            this.crossections = crossections;
        }
        public override double GetAt(Point px)
        {
            var pt = axis.GetClosestPoint(px);
            if (pt == null) return -1;

            // Without cross-sections the raw point, not the snapped one, goes to GetDistAt.
            if (crossections == null)  return axis.GetDistAt(px);

            foreach (var it in crossections.Items)
            {   // zwykły pomiar nie zaliczony, bo nie leży na przekrojach poporzecznych?
                // The first axis-type item holding the point within 0.01 in plan decides the
                // result, which comes from ByCurve2DKilometrage and so includes no base
                // kilometrage.
                if (it is IAxis ax  && new PointsList(ax.Points).GeomContains2D(px,0.01)) { 
                    
                    var crossection = new CrossectionFinder(axis, ax).Crossection;
                    if (crossection != null)
                    {
                        return (new ByCurve2DKilometrage(axis).GetAt(crossection.Value));
                    }
                }
            }


            return axis.GetDistAt(px);
        }
    }
    public class ByCurveKilometrage : IKilometrageCalculator
    {
        protected IAxis axis;
        public ByCurveKilometrage(IAxis axis)
        {
            this.axis = axis;
        }
        public virtual double GetAt(Point px){
            if (axis.Points.Count < 2)  return 0;

            var pt = axis.GetClosestPoint(px);
            if (pt == null) return 0;

            return (axis.GetDistAt(pt.Value));
        }


        public virtual double StartKm { get { return 0; } }
        /// <summary>
        /// Uses the overridable StartKm, so in ByAxisKilometrage this is base kilometrage plus
        /// length.
        /// </summary>
        public virtual double EndKm { get { return StartKm + axis.Length; } }

    }
    public class ByAxisKilometrage : ByCurveKilometrage
    {
        public ByAxisKilometrage(IAxis axis) :base(axis) { }
        public override double GetAt(Point px) {
          return  base.GetAt(px)+StartKm;
        }
        public override double StartKm
        {
            get { return axis.BaseKilometrage; }
        }
    }
}
