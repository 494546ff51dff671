/*
 * Marks the entity held by its provider with the tag "RENMEVIO_CrossectionFrameXAttribute";
 * DeXScaleAttribute applies it to the scale attribute it has just set.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using Library.Decorable;

namespace RENMEVIO.Services
{
    public class CrossectionFrameXAttributeBuilder : CrossectionFrameAttributeBuilder, IEntityDecorable
    {
        public static string TAG = "RENMEVIO_CrossectionFrameXAttribute";

        public CrossectionFrameXAttributeBuilder(IEntityProvider frame, Transaction tr) : base(frame, tr)
        {
        }

        protected override string ItemTag()
        {
            return TAG;
        }
    }
}
