/*
 * Wraps a cross-section frame entity; the entity factory builds it for the frame builder's tag,
 * and both constructors only pass their arguments to the cross-section item base.
 */
using DTM.Model;
using DTM.Services;
using Library;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Model
{
    public class RENMEVIO_CrossectionFrame : RENMEVIO_CrossectionItem, ICrossection_Profile
    {

        public RENMEVIO_CrossectionFrame(Entity e) : base(e)
        {
        }

        public RENMEVIO_CrossectionFrame(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode) 
        {

        }


    }
}
