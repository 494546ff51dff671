/*
 * Returns the first object in AllItems that the entity factory turns into a RENMEVIO_Axis, or null
 * when none does; AllItems must be filled first, as AxisFinderInBBox does on each read.
 */
using DTM.Model;
using RENMEVIO.Model;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public class AxisFinder : IDTM_ItemProvider
    {
        protected ObjectIdCollection AllItems { get; set; }
        
        private Transaction Tr { get; set; }

        public AxisFinder(Transaction tr)
        {
            this.Tr = tr;
        }

        public virtual IDTM_Item Item
        {
            get
            {
                foreach (var objId in this.AllItems)
                {
                    var entity = RENMEVIO_EntityFactory.Create(objId, this.Tr);

                    if (entity != null )
                    {
                        // Tested before the axis type so cross-section axes are never returned.
                        if (entity is RENMEVIO_CrossectionAxis) continue;
                            
                        if (entity is RENMEVIO_Axis axis)
                        {
                            return axis;
                        }
                    }
                }
                return null;
            }
        }
    }
}
