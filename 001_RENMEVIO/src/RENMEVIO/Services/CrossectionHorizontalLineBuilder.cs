/*
 * Item builder supplying the fixed tag "RENMEVIO_CrossectionHorizontalLine" to DTM_Item_builder
 * through ItemTag.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Services
{
    public class CrossectionHorizontalLineBuilder : DTM_Item_builder
    {
        public static string TAG = "RENMEVIO_CrossectionHorizontalLine";

        protected override string ItemTag()
        {
            return TAG;
        }
    }
}
