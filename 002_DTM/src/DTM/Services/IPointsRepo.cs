/*
 * Declares a point source with lookup by code, which returns a nullable point, and the next point
 * number.
 */
using DTM.Model;

namespace DTM.Services
{
    public interface IPointsRepo: IPoints_Provider
    {
        Point? Get(string code);
        string NextPointNumber
        {
            get;
        }
    }
}
