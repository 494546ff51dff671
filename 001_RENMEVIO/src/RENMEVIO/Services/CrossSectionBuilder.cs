/*
 * Item builder supplying the fixed tag "RENMEVIO_Crossection" to DTM_Item_builder through ItemTag.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Services
{
    class CrossSectionBuilder : DTM_Item_builder
    {
        public static string TAG = "RENMEVIO_Crossection";

        protected override string ItemTag()
        {
            return TAG;
        }
    }
}
