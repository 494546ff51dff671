/*
 * Item builder supplying the fixed tag "RENMEVIO_CrossectionVerticalLine" to DTM_Item_builder
 * through ItemTag.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Services
{
    public class CrossectionVerticalLineBuilder : DTM_Item_builder
    {
        public static string TAG = "RENMEVIO_CrossectionVerticalLine";

        protected override string ItemTag()
        {
            return TAG;
        }
    }
}
