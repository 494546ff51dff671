/*
 * Measures kilometrage in plan, from X and Y only. ByCurve2DKilometrage and ByAxis2DKilometrage
 * snap a point onto the axis, find the segment holding it and add the lengths of the segments
 * before it; the second also starts from the axis base kilometrage. ByOrthoCurve2DKilometrage
 * projects onto the chord from the first to the last axis point instead.
 */
using DTM.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
namespace DTM.Services {
    public class ByCurve2DKilometrage : IKilometrageCalculator
    {
        protected IAxis Axis;
        public ByCurve2DKilometrage(IAxis axis)
        {
            this.Axis = axis;
        }

        public double GetAt(Point p0) {

            var ptClosest = Axis.GetClosestPoint(p0);
            if (ptClosest == null) return 0;
            if (Axis.Points == null || Axis.Points.Count == 0) return 0;

            double firstToN = 0;
            Point Pt1 = Axis.Points[0];      // pierwszy punkt
            var ie=Axis.Points.GetEnumerator();
            // Pt1 already holds the first point, so the enumerator is advanced once to begin at
            // the second; if no segment matches, GetAt returns 0.
            ie.MoveNext();
            while (ie.MoveNext()) { 
                var Pt2 = ie.Current;
                

                var dist = Pt1.Distance2D(Pt2);
                firstToN = firstToN + dist;
                // A segment holds the snapped point when the path through that point exceeds the
                // segment length by under 0.01. Example: axis (0,0),(10,0),(10,10) and snapped
                // point (10,4): the first segment fails (10.77+4−10), the second passes (4+6−10=0)
                // and gives 20−10+4=14.
                if(Pt1.Distance2D(ptClosest.Value) + ptClosest.Value.Distance2D(Pt2) - dist < 0.01)  return (StartKm + firstToN - dist + Pt1.Distance2D(ptClosest.Value));

                Pt1 = Pt2;
            }
            return 0;
        }    // end MetryTrasy

        public virtual double StartKm { get { return 0; } }

        /// <summary>
        /// The last point lies on the final segment, so this is the full plan length.
        /// </summary>
        public virtual double EndKm { get { return GetAt( Axis.Points.Last()); } }

        public double GetAt(int position) {
            var Pt1 = Axis.Points[0];      // pierwszy punkt
            double length = 0;
            int maxPoints = Axis.Points.Count;
            int currentPoint = 0;
            // Sums plan lengths from vertex 0 through vertex position, with the first pass adding
            // 0. Position 2 gives d(0,1)+d(1,2), a position past the end gives the whole length
            // and a negative one gives 0. Points[0] must exist.
            while (currentPoint <=position && currentPoint < maxPoints) {
                var Pt2 = Axis.Points[currentPoint];
                var dist = Pt1.Distance2D(Pt2);
                length = length + dist;
                currentPoint++;
                Pt1 = Pt2;
            }
            return length;
        }    // end MetryTrasy(int position)
    }
    public class ByAxis2DKilometrage:ByAxisKilometrage
    {
        public ByAxis2DKilometrage(IAxis axis) : base(axis){   }

        public override double GetAt(Point p0) {

            var ptClosest = axis.GetClosestPoint(p0);
            if (ptClosest == null) return 0;
            if (axis.Points == null || axis.Points.Count == 0) return 0;

            double firstToN = 0;
            Point Pt1 = axis.Points[0];      // pierwszy punkt
            var ie = axis.Points.GetEnumerator();
            // The first point is not skipped, so the first pass compares it with itself, and a
            // snapped point within 0.005 of the start returns StartKm plus that gap.
            while (ie.MoveNext())
            {
                var Pt2 = ie.Current;


                var dist = Pt1.Distance2D(Pt2);
                firstToN = firstToN + dist;
                if (Pt1.Distance2D(ptClosest.Value) + ptClosest.Value.Distance2D(Pt2) - dist < 0.01) return (StartKm+ firstToN - dist + Pt1.Distance2D(ptClosest.Value));

                Pt1 = Pt2;
            }
            // With no matching segment this returns the start plus the full length, not 0.
            return StartKm + firstToN;
        }    // end MetryTrasy

        public double GetAt(int position) {
            double length = axis.BaseKilometrage;
            Point Pt1 = axis.Points[0];      // pierwszy punkt
            int maxPoints = axis.Points.Count;
            int currentPoint = 0;
            while (currentPoint <= position && currentPoint < maxPoints)
            {
                var Pt2 = axis.Points[currentPoint];
                var dist = Pt1.Distance2D(Pt2);
                length = length + dist;
                currentPoint++;
                Pt1 = Pt2;
            }
            return length;
        }    // end MetryTrasy(int position)
    }
    public class ByOrthoCurve2DKilometrage : ByAxisKilometrage
    {
        public ByOrthoCurve2DKilometrage(IAxis axis) : base(axis)
        { }

        public override double GetAt(Point p0) {
            var points = axis.Points;
            if (points.Count < 2) return 0;
            Point sp = points.First(); // punkt poczatkowy trasy
            Point midP = new Point(p0.X, p0.Y, 0, "");
            Point ep = points.Last(); // punkt końcowy trasy
            Point staP = new Point(sp.X, sp.Y, 0, "");
            Point endP = new Point(ep.X, ep.Y, 0, "");
            IAxis vTraceAxis = new Axis(new List<Point>() { staP, endP });

            Point? ptc = vTraceAxis.GetClosestPoint(p0);
            if (ptc == null) return 0;

            Point ptc2= ptc.Value;
            ptc2.Nr = p0.Nr+"'";

            // Heights are set to 0 first; a chord (0,0)–(100,0) and a point projecting to (30,0)
            // give StartKm+30.
            double d = staP.Distance2D(ptc2) + 0;
            return (StartKm+d);
        }    // end MetryTrasyOrto


        private Point PPA(Point p0, Point sp, Point ep) {
            // When the perpendicular distance is above 1e-7, Pythagoras gives the distance along
            // the line and PLD offsets from sp; a candidate too far from p0 is replaced by one
            // offset from ep. Points on the line are returned unchanged.
            double Dist = DPL(p0, sp, ep);
            if (Dist > 1e-7) {
                double d1 = p0.Distance2D(sp);
                double d2 = Math.Sqrt(d1 * d1 - Dist * Dist);
                Point PPA = PLD(sp, ep, d2);
                if (p0.Distance2D(PPA) > Dist * 1.000001)
                    PPA = PLD(ep, sp, sp.Distance2D(ep) + d2);
                return PPA;
            }
            return p0;
        } 
        private double DPL(Point p0, Point Ax1Point, Point Ax2Point) {
        double aDist = p0.Distance(Ax1Point);
        double bDist = p0.Distance(Ax2Point);
        double cDist = Ax1Point.Distance(Ax2Point);
        // Law of cosines: (c²+a²−b²)/2c is the distance from Ax1Point to the foot of the
        // perpendicular, and Pythagoras then gives the perpendicular. Example: (0,0),(10,0) and p0
        // (3,4) give a=5, b≈8.06, c=10, hence 3 and then 4.
        double CosAng = Math.Abs((cDist * cDist + aDist * aDist - bDist * bDist) / (cDist * 2.0));
        if (Math.Abs(aDist - CosAng) <= 1E-5)
            return (0.0);
        return (Math.Sqrt(aDist * aDist - CosAng * CosAng)); 
        }
        private Point PLD(Point SP, Point EP, double dist) {
        double maxdist = SP.Distance(EP);
        if (dist == 0.0)
            return SP;
        // Offsets SP by dist along the unit vector of SP − EP returned by Vec1.
        Point vec = Vec1(SP, EP) * dist;
        return SP + vec;
        }

        private Point Vec1(Point SP, Point EP) {
        Point vect = SP - EP;
            double lenval = vect.Length;
            return vect / lenval;
    }

        public double GetAt(int position) {
            double length = axis.BaseKilometrage;
            Point Pt1 = axis.Points[0];      // pierwszy punkt
            int maxPoints = axis.Points.Count;
            int currentPoint = 0;
            while (currentPoint <= position && currentPoint < maxPoints)
            {
                var Pt2 = axis.Points[currentPoint];
                var dist = Pt1.Distance2D(Pt2);
                length = length + dist;
                currentPoint++;
                Pt1 = Pt2;
            }
            return length;
        }    // end MetryTrasy(int position)
    }
}
