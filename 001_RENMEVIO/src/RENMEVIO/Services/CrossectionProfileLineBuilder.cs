/*
 * Item builder supplying the fixed tag "RENMEVIO_CrossectionProfilLine" to DTM_Item_builder
 * through ItemTag.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public class CrossectionProfileLineBuilder : DTM_Item_builder
    {
        public static string TAG = "RENMEVIO_CrossectionProfilLine";

        protected override string ItemTag()
        {
            return TAG;
        }
    }
}
