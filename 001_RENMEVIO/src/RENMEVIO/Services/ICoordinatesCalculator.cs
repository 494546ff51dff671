/*
 * Contract for computing coordinates for a single point or for a list of points.
 */
using System.Collections.Generic;

using DTM.Model;

namespace RENMEVIO.Services
{
    public interface ICoordinatesCalculator
    {
        List<Point> Calculate(List<Point> points);
        Point Calculate(Point point);
    }
}
