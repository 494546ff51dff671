/*
 * Finds where a cross-section line meets a trace axis by taking the cross-section point closest in
 * plan to that axis.
 */
using DTM.Model;

namespace DTM.Services {
    public class CrossectionFinder
    {
        private IAxis TraceAxis;
        private IPoints_Provider CrossectionAxis;

        public CrossectionFinder(IAxis traceAxis, IPoints_Provider crossectionAxis) {
            TraceAxis = traceAxis;
            CrossectionAxis = crossectionAxis;
        }

        public Point? Crossection {
            get {
                double shortestDistanceFromTraceAxis = double.MaxValue;
                Point? shortestDistanceFromTraceAxisCrossection = null;

                foreach(var p in CrossectionAxis.Points) {
                  // GetClosestPoint must give a value for every point, since reading Value of a
                  // null result throws InvalidOperationException.
                  var ptOnTraceAxis =  TraceAxis.GetClosestPoint(p);

                    var distanceFromTraceAxis = p.Distance2D(ptOnTraceAxis.Value);

                    // Strict comparison keeps the earliest point on ties; with no points the
                    // result stays null.
                    if (distanceFromTraceAxis < shortestDistanceFromTraceAxis)
                    {
                        shortestDistanceFromTraceAxis = distanceFromTraceAxis;
                        shortestDistanceFromTraceAxisCrossection = p;
                    }
                }
                return shortestDistanceFromTraceAxisCrossection;
            }
        }

    }
}
