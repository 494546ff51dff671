/*
 * Declares a settable list of points in the DTM namespace, and an importer that extends it with an
 * Import step.
 */
using DTM.Model;
using System.Collections.Generic;

namespace DTM
{
    public interface IPoints_Provider
    {
        List<Point> Points
        {
            get;set;
        }
    }
}

namespace DTM.Services
{
    public interface IPoints_Importer: IPoints_Provider
    {
        void Import();
    }
}
