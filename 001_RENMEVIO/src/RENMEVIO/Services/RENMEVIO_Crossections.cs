using DTM.Model;
using System.Collections.Generic;
using ZWLibrary;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    /// <summary>
    /// Base for cross-section providers: it holds the transaction that derived classes read and
    /// write through, and can start or commit one on the active document. Items returns null unless
    /// a derived class overrides it.
    /// </summary>
    public abstract class RENMEVIO_Crossections : DTM.Services.ICrossectionsProvider, IDTM_ItemsProvider, ITransactionable
    {

        public RENMEVIO_Crossections(Transaction tr)
        {
            Tr = tr;
        }


        public Transaction Tr { get; set; }

        // реализация интерфейса ITransactionable
        public void StartTransaction()
        {
            // This replaces Tr, so the transaction given to the constructor is no longer
            // referenced here. Later work in derived classes uses the new one.
            Tr = doc.TransactionManager.StartTransaction();
        }


        public void CommitTransaction()
        {
            Tr.Commit();
        }


        /// <summary>
        /// This is read on each access, so it always refers to the document active at that moment.
        /// </summary>
        protected Document doc { get { return ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; } }



        /// <summary>
        /// A get-only auto-property, so here it stays at its default of null.
        /// </summary>
        public virtual List<IDTM_Item> Items { get; }



    }
}
