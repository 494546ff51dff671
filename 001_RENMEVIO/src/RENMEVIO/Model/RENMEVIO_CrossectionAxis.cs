/*
 * Marks an axis as a cross-section axis, which the all-axis list excludes, and gives it its own
 * layer prefix.
 */
using DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZWLibrary;

namespace RENMEVIO.Model
{
    public class RENMEVIO_CrossectionAxis : RENMEVIO_Axis
    {
        /// <summary>
        /// This property is static, so it hides the base prefix rather than overriding it; which
        /// prefix is used depends on the type named in the call.
        /// </summary>
        public static string LayernamePrefix
        {
            get { return "DTM_CrossSection_Axis"; }
        }

        public RENMEVIO_CrossectionAxis(Entity e) : base(e)
        {
        }

        public RENMEVIO_CrossectionAxis(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode)
        { }
    }
}
