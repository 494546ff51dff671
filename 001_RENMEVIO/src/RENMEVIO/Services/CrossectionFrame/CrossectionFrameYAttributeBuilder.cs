/*
 * Marks the entity held by its provider with the tag "RENMEVIO_CrossectionFrameYAttribute";
 * DeYScaleAttribute applies it to the scale attribute it has just set.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using Library.Decorable;

namespace RENMEVIO.Services
{
    public class CrossectionFrameYAttributeBuilder : CrossectionFrameAttributeBuilder, IEntityDecorable
    {
        public static string TAG = "RENMEVIO_CrossectionFrameYAttribute";

        public CrossectionFrameYAttributeBuilder(IEntityProvider frame, Transaction tr) : base(frame, tr)
        {
        }

        protected override string ItemTag()
        {
            return TAG;
        }
    }
}
