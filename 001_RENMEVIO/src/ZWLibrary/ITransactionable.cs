using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // Something that works inside a transaction of the active document (Tr), started and committed on demand.
    public interface ITransactionable
    {
        Transaction Tr { get; set; }

        void StartTransaction();

        void CommitTransaction();
    }
}
