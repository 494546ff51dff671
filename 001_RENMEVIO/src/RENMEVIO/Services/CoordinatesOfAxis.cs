/*
 * Samples a 3D axis polyline at each whole parameter value and turns every sample into a profile
 * point. Each point's X is the kilometrage from the calculator and its Y is the elevation. The
 * setter ignores assignments.
 */
using DTM;
using DTM.Model;
using DTM.Services;
using System.Collections.Generic;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using RENMEVIO.Model;

namespace RENMEVIO.Services
{
    public class CoordinatesOfAxis : IPoints_Provider
    {
        protected ObjectId Axis { get; set; }

        protected Transaction Tr { get; set; }



        protected IKilometrageCalculator KmCalculator { get; }


        public CoordinatesOfAxis(ObjectId ax, Transaction tr, IKilometrageCalculator kmCalculator)
        {
            Axis = ax;
            Tr = tr;
            KmCalculator = kmCalculator;
        }



        public List<Point> Points
        {
            get
            {
                // The axis is read again on every get, so the result follows the current geometry
                // of the polyline.
                Polyline3d axis = Tr.GetObject(Axis, OpenMode.ForRead) as Polyline3d;
                List<Point> coords = new List<Point>();
                // Steps of 1 through the parameter range. The 0.01 margin keeps the last whole
                // parameter when EndParam is an exact integer; for example, EndParam 3 gives
                // samples at 0, 1, 2 and 3.
                for (double i = 0; i < (axis.EndParam + 0.01); i++)
                {
                    Point3d pp = axis.GetPointAtParameter(i);
                    double Km = KmCalculator.GetAt(pp.ToDTMPoint());
                    // Profile point layout: X is the kilometrage, Y is the height Z, H is 0.
                    coords.Add(new Point(Km, pp.Z, 0, ""));
                }
                return coords;
            }
            set { }
        }
    }
}
