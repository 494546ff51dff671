/*
 * Item builder supplying the fixed tag "RENMEVIO_CrossectionLabel" to DTM_Item_builder through
 * ItemTag.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Services
{
    public class CrossectionLabelBuilder : DTM_Item_builder
    {
        public static string TAG = "RENMEVIO_CrossectionLabel";

        protected override string ItemTag()
        {
            return TAG;
        }
    }
}
