/*
 * Measures with the axis-based 2D kilometrage calculator where repository point 44 falls along one
 * fixed cross-section axis, expecting about 1.66.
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
    class t_CorssectionDistance2D : T_TestCase
    {
        ObjectId crossectionAxisId;

        /// <summary>
        /// Opens the axis once for write and commits, then loads the point repository, which
        /// Evaluate needs before it looks up point 44.
        /// </summary>
        public override ZwSoft.ZwCAD.Runtime.ErrorStatus Initialize()
        {
            startTransaction();
            crossectionAxisId = new ZWObjectId("2FBF2").Id;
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
            var km2d = new ByAxis2DKilometrage(axis);
            double km = km2d.GetAt(new PointsRepo().Get("44").Value);
            
            tr.Commit();

            // The wide 0.5 tolerance accepts any result from 1.16 to 2.16.
            ZWAssert.Equals(km, 1.66, 0.5);
        }

    }
}
