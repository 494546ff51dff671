/*
 * Tags entities as edges. It only supplies the tag string, and its data override returns the base
 * buffer unchanged.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public class EdgeBuilder : DTM_Item_builder
    {
        public static string TAG = "RENMEVIO_Edge";

        protected override string ItemTag()
        {
            return TAG;
        }

        protected override ResultBuffer data
        {
            get => base.data;
        }
    }
}
