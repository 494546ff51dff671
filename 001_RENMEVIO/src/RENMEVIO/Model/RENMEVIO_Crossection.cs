/*
 * Wraps a cross-section entity, built either from an entity already held or from an id opened in a
 * transaction with a given mode.
 */
using DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using RENMEVIO;

namespace RENMEVIO.Model
{
    public class RENMEVIO_Crossection : RENMEVIO_Entity
    {
        public RENMEVIO_Crossection(Entity e) : base(e)
        {
        }

        public RENMEVIO_Crossection(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode)
        {
        }
    }
}
