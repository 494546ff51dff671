/*
 * Builds a fresh list of axes on every read of Items. It takes the ids returned by a selection
 * filtered on the DXF start code POLYLINE and passes each one through the entity factory in the
 * held transaction. It keeps the results that are axes and drops cross-section axes.
 */
using DTM.Model;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZWLibrary;

namespace RENMEVIO.Model
{
    public class AllAxis : IDTM_ItemsProvider
    {
        public AllAxis(Transaction tr)
        {
            Tr = tr;
        }
        public List<IDTM_Item> Items
        {
            get
            {
                List<IDTM_Item> lst = new List<IDTM_Item>();
                foreach (ObjectId aid in SSGet.ByFilter(DxfCode.Start, "POLYLINE"))
                {
                    RENMEVIO_Axis ax = RENMEVIO_EntityFactory.Create(aid, Tr) as RENMEVIO_Axis;
                    // A factory result that is not an axis comes back null from the cast and is
                    // skipped, the same as a cross-section axis.
                    if (ax != null && !(ax is RENMEVIO_CrossectionAxis))
                    {
                        lst.Add(ax);
                    }
                }
                return lst;
            }
        }

        public Transaction Tr { get; set; }
    }
}
