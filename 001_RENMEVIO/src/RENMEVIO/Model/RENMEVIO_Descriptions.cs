/*
 * Base for description providers. Subclasses supply Items, and Descriptions casts each item to a
 * description. The provider holds the transaction that subclasses read through. It can also start
 * its own transaction on the active document and commit it, and it can find the description
 * nearest to a point in plan.
 */
using DTM.Model;
using DTM.Services;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZWLibrary;

namespace RENMEVIO.Model
{
    public abstract class RENMEVIO_Descriptions : IDescriptionsProvider, ITransactionable
    {
        public RENMEVIO_Descriptions(Transaction tr)
        {
            Tr = tr;
        }

        public RENMEVIO_Descriptions() : this(null)
        {
        }

        public virtual List<IDTM_Item> Items { get; }

        /// <summary>
        /// This is recomputed on every access, so each use rebuilds Items from scratch.
        /// </summary>
        public List<IDescription> Descriptions => this.Items.Cast<IDescription>().ToList();

        public Transaction Tr { get; set; }

        public void StartTransaction()
        {
            Tr = doc.TransactionManager.StartTransaction();
        }

        public void CommitTransaction()
        {
            // Commits the held transaction, which must first come from StartTransaction or be
            // assigned to Tr.
            Tr.Commit();
        }

        protected Document doc => Application.DocumentManager.MdiActiveDocument;


        /// <summary>
        /// Compares 2D distances only, ignoring height. With an empty list it returns null. On a
        /// tie the earlier description wins; for example, at distances 3 and 3 the first one is
        /// kept, because the test is strictly less than.
        /// </summary>
        public IDescription GetClosest(Point px)
        {
            double mindist = double.MaxValue;
            IDescription ret = null;
            Descriptions.ForEach(d =>
            {
                double dist = d.Position.Distance2D(px);
                if (dist < mindist)
                {
                    mindist = dist;
                    ret = d;
                }
            });
            return ret;
        }
    }
}
