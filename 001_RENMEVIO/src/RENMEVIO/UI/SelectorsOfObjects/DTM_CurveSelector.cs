/*
 * Single-curve selector with a prompt supplied by the caller.
 */
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.UI
{
    public class DTM_CurveSelector : DTM_CurveSelector_base
    {
        private string _prompt;
        public DTM_CurveSelector(string prompt)
        {
            _prompt = prompt;
        }

        public override string Prompt => _prompt;

        /// <summary>
        /// Valid when RENMEVIO_EntityFactory produces any entity for the id in a read transaction
        /// on the active drawing, so RENMEVIO entities that are not curves pass as well.
        /// </summary>
        protected override bool IsValidSelected(ObjectId selected)
        {
            bool valid = false;
            using (var tr = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                RENMEVIO_Entity ent = RENMEVIO_EntityFactory.Create(selected, tr, OpenMode.ForRead);
                if (ent != null)
                    valid = true;
            }

            return valid;
        }
    }
}
