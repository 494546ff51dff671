/*
 * Declares a read-only accessor that returns a list of DTM items.
 */
using System.Collections.Generic;

namespace DTM.Model
{
    public interface IDTM_ItemsProvider
    {
        List<IDTM_Item> Items
        {
            get;
        }
    }
}
