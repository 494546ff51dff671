/*
 * Checks the axis-based 2D kilometrage of three surveyed points along one fixed axis, each within
 * 0.5 of the expected value.
 */
using ZWLibrary;
using ZWTests;
using DTM;
using DTM.Model;
using DTM.Services;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;


namespace RENMEVIO.Tests
{
    class t_Km2D : T_TestCase
    {
        ObjectId axisId;

        /// <summary>
        /// Opens the axis for write once and commits; Evaluate reopens it read-only.
        /// </summary>
        public override ZwSoft.ZwCAD.Runtime.ErrorStatus Initialize()
        {
            startTransaction();
            axisId = new ZWObjectId("C5F0").Id;

            
            var axis = new RENMEVIO_Axis(axisId, tr, OpenMode.ForWrite);
            tr.Commit();

            return ZwSoft.ZwCAD.Runtime.ErrorStatus.OK;
        }

        double BaseKm
        {
            get { return 0; }
        }

        public override void Evaluate()
        {
            startTransaction();
            var axis = new RENMEVIO_Axis(axisId, tr, OpenMode.ForRead);
            var km2d = new ByAxis2DKilometrage(axis);

            double km2;
            double km1;
            double km3;

            // Expected results are 7799, 10874 and 11119, so the second and third points lie about
            // 245 apart along the axis.
            km2 = km2d.GetAt(new DTM.Model.Point(665577.301, 283001.135, 160.52, ""));
            km1 = km2d.GetAt(new DTM.Model.Point(664914.047, 280677.409, 160.50, ""));
            km3 = km2d.GetAt(new DTM.Model.Point(664914.534, 280431.700, 160.52, ""));

            tr.Commit();

            // Tolerance is 0.5 each, for example 7798.5 to 7799.5 for the first point.
            ZWAssert.Equals(km2, 7799.0, 0.5);
            ZWAssert.Equals(km1, 10874, 0.5);
            ZWAssert.Equals(km3, 11119, 0.5);

        }
    }
}
