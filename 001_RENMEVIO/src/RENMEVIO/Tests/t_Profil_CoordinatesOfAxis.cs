/*
 * Checks that the last coordinate computed along a fixed axis entity has an X value of 872, with 1
 * as the assertion's extra argument.
 */
using DTM.Model;
using DTM.Services;
using System.Linq;

using RENMEVIO.Model;
using RENMEVIO.Services;

using ZWLibrary;
using ZWTests;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Tests
{
    class t_Profil_CoordinatesOfAxis : T_TestCase
    {

        ObjectId SelectedAxis
        {
            get
            {
                return new ZWObjectId("4F1").Id;
            }
        }

        RENMEVIO_Axis axis
        {
            // Each read builds a new wrapper in the current tr, so it is only valid after
            // startTransaction.
            get { return new RENMEVIO_Axis(SelectedAxis, tr, OpenMode.ForRead); }
        }

        /// <summary>
        /// Pass current Transaction tr to axis and profile.
        /// </summary>
        IKilometrageCalculator KmCalculator
        {
            get { return new ByAxisKilometrage(axis); }
        }



        public override void Evaluate()
        {
            this.startTransaction();
                var coords = new CoordinatesOfAxis(SelectedAxis, this.tr, KmCalculator);
                // Reads X of the last point; Last throws if no points are produced.
                var kmEnd = coords.Points.Last().X;
            this.tr.Commit();

            ZWTests.ZWAssert.Equals(kmEnd, 872, 1);



        }
    }

}
