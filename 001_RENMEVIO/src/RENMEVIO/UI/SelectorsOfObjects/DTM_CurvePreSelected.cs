/*
 * Reports the current pick-first object as the selected curve when exactly one object is selected
 * and the entity factory turns it into a RENMEVIO_Curve; otherwise it returns ObjectId.Null.
 */
using Library;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using static ZWLibrary.SSGet;

namespace RENMEVIO.UI
{
    public class DTM_CurvePreSelected : IDTM_Curve_provider
    {
        private ZWLibrary.ITransactionable tr = new ZWLibrary.Transactionable(new ZWLibrary.Logger_Command());
        public ObjectId Selected
        {
            get
            {
                // Read anew on every get, so each access reflects the selection at that moment and
                // opens its own transaction.
                ObjectIdCollection item = ZWLibrary.SSGet.GetActive();

                if ((item == null) || (item.Count != 1)) return ObjectId.Null;

                tr.StartTransaction();
                var ent = RENMEVIO_EntityFactory.Create(item[0], tr.Tr) as RENMEVIO_Curve;
                tr.CommitTransaction();
                
                if (ent != null) return item[0];
                else return ObjectId.Null;
            }
            set { } // not kept: the pre-selection is read from the drawing
        }
    }
}
