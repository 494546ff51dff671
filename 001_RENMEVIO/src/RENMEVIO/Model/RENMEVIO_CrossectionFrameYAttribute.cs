/*
 * Typed wrapper that the entity factory creates for CrossectionFrameYAttributeBuilder.TAG; it can
 * only be built from an ID opened in a transaction, which goes straight to the base.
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
    public class RENMEVIO_CrossectionFrameYAttribute : RENMEVIO_CrossectionItem, ICrossection_Profile
    {

        public RENMEVIO_CrossectionFrameYAttribute(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode)
        {
        }




    }
}
