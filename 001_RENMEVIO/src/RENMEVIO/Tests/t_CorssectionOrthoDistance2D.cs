/*
 * Measures repository points 58 down to 45 against axis EE3 with the orthogonal 2D kilometrage
 * calculator and checks each result within 0.01. The expected values rise as the point numbers
 * fall, from 0 at point 58 to 27.1897 at point 45, and equal the figures t_OrthoPointsProvider
 * expects for the same axis.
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
    class t_CorssectionOrthoDistance2D : T_TestCase
    {
        ObjectId crossectionAxisId;

        /// <summary>
        /// Opens the axis for write once and commits before loading the point repository; Evaluate
        /// then reopens it read-only in a new transaction.
        /// </summary>
        public override ZwSoft.ZwCAD.Runtime.ErrorStatus Initialize()
        {
            startTransaction();
            crossectionAxisId = new ZWObjectId("EE3").Id;
            var axis = new RENMEVIO_Axis(crossectionAxisId, tr, OpenMode.ForWrite);
            tr.Commit();

            PointsRepo.Initialize();

            return ZwSoft.ZwCAD.Runtime.ErrorStatus.OK;
        }
        double BaseKm
        {
            get { return 0; }
        }

        public override void Evaluate()
        {
            startTransaction();
            var axis = new RENMEVIO_Axis(crossectionAxisId, tr, OpenMode.ForRead);
            var km2d = new ByOrthoCurve2DKilometrage(axis);
            // One repository instance serves all fourteen lookups, which rely on the data loaded
            // in Initialize.
            var pr = new PointsRepo();
            double km58 = km2d.GetAt(pr.Get("58").Value);
            double km57 = km2d.GetAt(pr.Get("57").Value);
            double km56 = km2d.GetAt(pr.Get("56").Value);
            double km55 = km2d.GetAt(pr.Get("55").Value);
            double km54 = km2d.GetAt(pr.Get("54").Value);
            double km53 = km2d.GetAt(pr.Get("53").Value);
            double km52 = km2d.GetAt(pr.Get("52").Value);
            double km51 = km2d.GetAt(pr.Get("51").Value);
            double km50 = km2d.GetAt(pr.Get("50").Value);
            double km49 = km2d.GetAt(pr.Get("49").Value);
            double km48 = km2d.GetAt(pr.Get("48").Value);
            double km47 = km2d.GetAt(pr.Get("47").Value);
            double km46 = km2d.GetAt(pr.Get("46").Value);
            double km45 = km2d.GetAt(pr.Get("45").Value);

            // All measuring finishes before the commit, so the checks below only compare plain
            // doubles.
            tr.Commit();

            // For example, point 57 must land between 0.4935 and 0.5135.
            ZWAssert.Equals(km58, 0, 0.01);
            ZWAssert.Equals(km57,	0.5035, 0.01);
            ZWAssert.Equals(km56,	0.5448, 0.01);
            ZWAssert.Equals(km55,	0.9607, 0.01);
            ZWAssert.Equals(km54,	2.1909, 0.01);
            ZWAssert.Equals(km53,	3.2487, 0.01);
            ZWAssert.Equals(km52,	13.4853, 0.01);
            ZWAssert.Equals(km51,	15.7599, 0.01);
            ZWAssert.Equals(km50,	17.9632, 0.01);
            ZWAssert.Equals(km49,	23.2934, 0.01);
            ZWAssert.Equals(km48,	24.472, 0.01);
            ZWAssert.Equals(km47,	26.6409, 0.01);
            ZWAssert.Equals(km46,	26.6934, 0.01);
            ZWAssert.Equals(km45,	27.1897, 0.01);
        }


    }
}
