/*
 * Base for builders that mark one entity: Decorate hands the provider's entity and the transaction
 * to the inherited Mark, while subclasses give the tag through ItemTag.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using Library.Decorable;

namespace RENMEVIO.Services
{
    public abstract class CrossectionFrameAttributeBuilder : DTM_Item_builder
    {
        public IEntityProvider entityProvider { get; }
        public Transaction Tr { get; set; }

        public CrossectionFrameAttributeBuilder(IEntityProvider frame, Transaction tr)
        {
            this.entityProvider = frame;
            this.Tr = tr;
        }

        public void Decorate()
        {
            Mark(entityProvider.Entity, this.Tr);
        }
    }
}
