/*
 * Collects description items from the drawing's description layers. Each read of Items selects
 * entities by layer, wraps each one through the entity factory in the base transaction, and keeps
 * only descriptions.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using System.Collections.Generic;
using DTM.Model;
using ZWLibrary;

namespace RENMEVIO.Model
{
    /// <summary>
    /// Collection of all Descriptions found on description layers
    /// </summary>
    public class AllDescriptions : RENMEVIO_Descriptions
    {
        public AllDescriptions(Transaction tr) : base(tr)
        {
        }

        public override List<IDTM_Item> Items
        {
            get
            {
                List<IDTM_Item> out_items = new List<IDTM_Item>();
                // The trailing asterisk makes the filter match every layer whose name starts with
                // DTM_Description, and a null selection gives an empty list.
                ObjectIdCollection ids = SSGet.ByLayer("DTM_Description*");
                if (ids == null) return out_items;

                foreach (ObjectId id in ids)
                {
                    var item = RENMEVIO_EntityFactory.Create(id, Tr, OpenMode.ForRead);
                    if (item is RENMEVIO_Description)
                    {
                        out_items.Add(item);
                    }
                }

                return out_items;
            }
        }
    }
}
