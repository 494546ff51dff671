/*
 * Generates axis points with the axis kilometrage calculator, takes points 10 to 14, and measures
 * them back with the 2D axis calculator, expecting 103, 103, 104, 105 and 105 within 1. Everything
 * runs in one transaction, which must be started before the properties below are read.
 */
using System;
using DTM;
using DTM.Model;
using DTM.Services;
using RENMEVIO.Model;
using RENMEVIO.Services;
using DTM.Profile;
using Library;
using ZWLibrary;
using ZWTests;
using RENMEVIO.Profile;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Tests
{
    class t_Profil_Kilometraż2d : T_TestCase
    {
        public override void Evaluate()
        {
            startTransaction();
            var coords = new CoordinatesOfAxis(axisId, tr, KmCalculator);

            var km103 = coords.Points[10];
            var km103_5 = coords.Points[11];
            var km104 = coords.Points[12];
            var km105 = coords.Points[13];
            var km105_5 = coords.Points[14];
            var km2d = new ByAxis2DKilometrage(axis);
            double km0 = km2d.GetAt(km103);
            double km2 = km2d.GetAt(km103_5);
            double km1 = km2d.GetAt(km104);
            double km3 = km2d.GetAt(km105);
            double km4 = km2d.GetAt(km105_5);




            tr.Commit();

            ZWAssert.Equals(km0, 103, 1);
            ZWAssert.Equals(km2, 103, 1);
            ZWAssert.Equals(km1, 104, 1);
            ZWAssert.Equals(km3, 105, 1);
            ZWAssert.Equals(km4, 105, 1);



        }

        /// <summary>
        /// Each property read builds a new object: the axis getter opens a fresh RENMEVIO_Axis, so
        /// the coordinate provider and the 2D calculator work on separate instances.
        /// </summary>
        private ObjectId axisId
        {
            get
            {
                return new ZWObjectId("4F1").Id;
            }
        }
        private RENMEVIO_Axis axis
        {
            get
            {
                return new RENMEVIO_Axis(axisId, tr, OpenMode.ForRead);
            }
        }
        private IKilometrageCalculator KmCalculator
        {
            get
            {
                return new ByAxisKilometrage(axis);
            }
        }

    }
}
