/*
 * Typed wrapper that the entity factory creates for CrossectionFrameXAttributeBuilder.TAG; its two
 * constructors pass an existing entity, or an ID opened in a transaction, straight to the
 * cross-section item base.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Colors;

using DTM.Model;
using DTM.Services;
using ZWLibrary;
using RENMEVIO.Services;
using RENMEVIO.Model;
using Library;

namespace RENMEVIO.Model
{
    public class RENMEVIO_CrossectionFrameXAttribute : RENMEVIO_CrossectionItem, ICrossection_Profile
    {
        public RENMEVIO_CrossectionFrameXAttribute(Entity e) : base(e)
        {
        }

        public RENMEVIO_CrossectionFrameXAttribute(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode)
        {

        }
    }
}
