/*
 * Marks a drawing frame with the tag "RENMEVIO_CrossectionFrame" when decorated. Decorate reads
 * the provider's Entity at call time, so the provider must already hold the frame, such as an
 * AddDrawingFrame whose Decorate has run.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using Library.Decorable;

namespace RENMEVIO.Services
{
    public class CrossectionFrameBuilder : DTM_Item_builder, IEntityDecorable
    {
        public static string TAG = "RENMEVIO_CrossectionFrame";

        public IEntityProvider entityProvider { get; }
        public Transaction Tr { get; set; }

        public CrossectionFrameBuilder(IEntityProvider frame, Transaction tr)
        {
            this.entityProvider = frame;
            this.Tr = tr;
        }

        public void Decorate()
        {
            Mark(entityProvider.Entity, this.Tr);
        }

        protected override string ItemTag()
        {
            return TAG;
        }
    }
}
