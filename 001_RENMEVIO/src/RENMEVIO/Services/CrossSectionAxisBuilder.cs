/*
 * Item builder supplying the fixed tag "RENMEVIO_CrossectionAxis" to DTM_Item_builder through
 * ItemTag.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Services
{
    public class CrossSectionAxisBuilder : DTM_Item_builder
    {
        public static string TAG = "RENMEVIO_CrossectionAxis";

        protected override string ItemTag()
        {
            return TAG;
        }
    }
}
