using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // A transaction of the active document, as RENMEVIO_Crossections and RENMEVIO_Descriptions hold it.
    // A failed commit is reported to the logger (if any) and rethrown.
    public class Transactionable : ITransactionable
    {
        private readonly IZWLogger _log;

        public Transactionable(IZWLogger log) => _log = log;

        public Transaction Tr { get; set; }

        public void StartTransaction() => Tr = doc.TransactionManager.StartTransaction();

        public void CommitTransaction()
        {
            try
            {
                Tr.Commit();
            }
            catch (System.Exception exception)
            {
                _log?.Print(exception.Message);
                throw;
            }
        }

        private static Document doc => ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
    }
}
