/*
 * Flattens points onto a fixed level. Each point keeps its X, takes the level as Y, and gets 0 for
 * Z and an empty text argument.
 */
using System.Collections.Generic;
using DTM;
using DTM.Model;
using DTM.Services;

namespace RENMEVIO.Services.Coordinates_Calculators
{
    class CoordinatesFlat : ICoordinatesCalculator
    {

        double Level { get; set; }
        public CoordinatesFlat(double level = 0.0)
        {
            Level = level;
        }

        public List<Point> Calculate(List<Point> Points)
        {
            List<Point> result = new List<Point>();
            Points.ForEach((p) => result.Add(this.Calculate(p)));
            return result;
        }

        /// <summary>
        /// For example, with a level of 5 the point (12, 3, 7) becomes (12, 5, 0).
        /// </summary>
        public Point Calculate(Point Point)
        {
            return new Point(Point.X, Level, 0.0, "");
        }
    }
}
