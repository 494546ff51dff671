/*
 * Erases one fixed entity as a decorator. If the entity was opened read-only, it is first upgraded
 * to write mode; a null entity is left alone.
 */
using Library.Decorable;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public class DeEraser : IEntityDecorable
    {
        public IEntityProvider entityProvider { get; set; }
        public Transaction Tr { get; set; }

        public DeEraser(Entity entity)
        {
            entityProvider = new FixedEntityProvider(entity);
        }

        public void Decorate()
        {
            if (entityProvider.Entity == null) return;
            // Erase requires write access, hence the upgrade.
            if (!entityProvider.Entity.IsWriteEnabled)
            {
                entityProvider.Entity.UpgradeOpen();
            }
            entityProvider.Entity.Erase();
        }
    }
}
