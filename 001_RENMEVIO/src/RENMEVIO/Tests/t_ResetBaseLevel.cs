/*
 * Runs the cross-section base-level setter with level 180 on one fixed drawing object and commits;
 * no assertion follows, so the result is checked in the drawing.
 */
using ZWLibrary;
using ZWTests;
using DTM;
using DTM.Model;
using DTM.Services;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using Library;

namespace RENMEVIO.Tests
{
    class t_ResetBaseLevel : T_TestCase
    {
        ObjectId crossecionReference;

        public override ZwSoft.ZwCAD.Runtime.ErrorStatus Initialize()
        {
            crossecionReference = new ZWObjectId("2016").Id;
            return ZwSoft.ZwCAD.Runtime.ErrorStatus.OK;
        }
        /// <summary>
        /// Treats the entity as a block reference and shifts it in place by the fixed vector
        /// 252435, 600355, 0.
        /// </summary>
        private void Move(Entity e)
        {
            e = e as BlockReference;
            e.TransformBy(Matrix3d.Displacement(new Vector3d(252435, 600355, 0)));
        }
        public override void Evaluate()
        {
            startTransaction();
            new CrossectionBaseLevelSetter(180, crossecionReference, tr).Evalute();
            tr.Commit();
        }
    }
}
