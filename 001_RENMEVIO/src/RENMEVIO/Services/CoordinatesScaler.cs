/*
 * Scales point coordinates: X is multiplied by one factor and Y by another, while H and Nr are
 * kept.
 */
using DTM.Model;
using System.Collections.Generic;

namespace RENMEVIO.Services
{
    internal class CoordinatesScaler : ICoordinatesCalculator
    {
        private double XScale;
        private double YScale;

        public CoordinatesScaler(double x, double y)
        {
            XScale = x;
            YScale = y;
        }

        public List<Point> Calculate(List<Point> Coords)
        {
            List<Point> result = new List<Point>();
            Coords.ForEach(p => { result.Add(Calculate(p)); });
            return result;
        }

        public Point Calculate(Point point)
        {
            // Example: the point (2, 3) with factors (10, 0.5) becomes (20, 1.5).
            return new Point(point.X * XScale, point.Y * YScale, point.H, point.Nr);
        }
    }
}
