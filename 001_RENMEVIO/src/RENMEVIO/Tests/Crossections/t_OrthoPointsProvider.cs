/*
 * Builds the points of axis EE3 through CoordinatesOfAxis with the orthogonal 2D kilometrage
 * calculator and checks the X of the first fourteen points. The expected X values are the same
 * figures t_CorssectionOrthoDistance2D expects from that calculator for points 58 down to 45.
 */
using System;
using DTM.Model;
using DTM.Services;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Tests.Crossections
{
    class t_OrthoPointsProvider : ZWTests.T_TestCase
    {
        public override void Evaluate()
        {
            startTransaction();
            var km9_Axis = new ZWLibrary.ZWObjectId("EE3").Id;

            var axis = new RENMEVIO_Axis(km9_Axis, tr, OpenMode.ForRead);
            var km2d = new ByOrthoCurve2DKilometrage(axis);
            // The calculator wraps the axis opened above, so the coordinates and the kilometrage
            // share one axis object in one transaction.
            var coords = new CoordinatesOfAxis(km9_Axis, tr, km2d);
            var kms = coords.Points;

            tr.Commit();

            // Each check allows 0.01; all fourteen indexes, 0 to 13, must exist in the returned
            // points.
            ZWTests.ZWAssert.Equals(kms[0].X, 0  , 0.01);
            ZWTests.ZWAssert.Equals(kms[1].X,	0.5035 , 0.01);
            ZWTests.ZWAssert.Equals(kms[2].X ,	0.5448 , 0.01);
            ZWTests.ZWAssert.Equals(kms[3].X ,	0.9607 , 0.01);
            ZWTests.ZWAssert.Equals(kms[4].X ,	2.1909 , 0.01);
            ZWTests.ZWAssert.Equals(kms[5].X ,	3.2487 , 0.01);
            ZWTests.ZWAssert.Equals(kms[6].X ,	13.4853 , 0.01);
            ZWTests.ZWAssert.Equals(kms[7].X ,	15.7599 , 0.01);
            ZWTests.ZWAssert.Equals(kms[8].X ,	17.9632 , 0.01);
            ZWTests.ZWAssert.Equals(kms[9].X ,	23.2934 , 0.01);
            ZWTests.ZWAssert.Equals(kms[10].X , 24.472 , 0.01);
            ZWTests.ZWAssert.Equals(kms[11].X , 26.6409 , 0.01);
            ZWTests.ZWAssert.Equals(kms[12].X , 26.6934 , 0.01);
            ZWTests.ZWAssert.Equals(kms[13].X , 27.1897 , 0.01);
        }
    }
}
