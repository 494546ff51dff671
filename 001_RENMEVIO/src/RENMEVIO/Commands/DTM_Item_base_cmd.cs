/*
 * Common base for DTM item commands. Each instance holds one transaction wrapper, created with a
 * null argument, and reaches the drawing through doc.
 */
namespace RENMEVIO.Commands
{
    public abstract class DTM_Item_base_cmd : DTM_cmd_base
    {
        protected ZWLibrary.ITransactionable _tr;

        protected DTM_Item_base_cmd()
        {
            _tr = new ZWLibrary.Transactionable(null);
        }

        /// <summary>
        /// This is read on every access, so it always follows whichever document is active at that
        /// moment.
        /// </summary>
        protected ZwSoft.ZwCAD.ApplicationServices.Document doc => ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
    }
}
