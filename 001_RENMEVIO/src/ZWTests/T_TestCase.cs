using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace ZWTests
{
    // One in-CAD test: Initialize (arrange), Evaluate (act and assert with ZWAssert), Finalize (clean up).
    // A T_TestSuite runs it and reports it passed or failed.
    public abstract class T_TestCase
    {
        // the transaction of the test, opened by startTransaction() on the active drawing
        protected Transaction tr;

        // opens a new transaction on the active drawing; one left over from an earlier step is ended first
        // (disposing a committed transaction does nothing, an uncommitted one is aborted)
        protected void startTransaction()
        {
            EndTransaction();
            tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction();
        }

        public virtual ErrorStatus Initialize() => ErrorStatus.OK;

        public abstract void Evaluate();

        // not a destructor: the test's clean-up step (hence warning CS0465)
        public virtual ErrorStatus Finalize() => ErrorStatus.OK;

        // the runner ends whatever transaction the test left open, so that a failed test leaves no changes behind
        internal void EndTransaction()
        {
            tr?.Dispose();
            tr = null;
        }
    }
}
