/*
 * Abstract base for entities that belong to a cross-section; it adds nothing beyond the two entity
 * wrapper constructors.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZWLibrary;

namespace RENMEVIO.Model
{
    public abstract class RENMEVIO_CrossectionItem : RENMEVIO_Entity
    {
        public RENMEVIO_CrossectionItem(Entity entity) : base(entity)
        {
        }

        public RENMEVIO_CrossectionItem(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode)
        {
        }
    }
}
