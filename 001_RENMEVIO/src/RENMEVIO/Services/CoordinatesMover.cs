/*
 * Shifts points by a fixed X and Y offset and leaves the H value unchanged.
 */
using DTM.Model;
using System.Collections.Generic;

namespace RENMEVIO.Services
{
    internal class CoordinatesMover : ICoordinatesCalculator
    {
        double X;
        double Y;

        public CoordinatesMover(double x, double y)
        {
            X = x;
            Y = y;
        }
            

        /// <summary>
        /// Returns a new list in the same order, one shifted point per input point.
        /// </summary>
        public List<Point> Calculate(List<Point> points)
        {
            List<Point> result = new List<Point>();
            points.ForEach(p => { result.Add(Calculate(p)); });
            return result;
        }

        public Point Calculate(Point point)
        {
            // The result gets an empty label, so the input point's Nr is not carried over.
            return new Point(point.X + X, point.Y + Y, point.H, "");
        }
    }
}
