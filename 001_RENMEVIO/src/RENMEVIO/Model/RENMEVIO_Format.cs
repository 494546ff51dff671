/*
 * Member-less wrapper that the entity factory returns for the RENMEVIO_profile_Format tag; it only
 * keeps the entity.
 */
using DTM.Model;
using ZWLibrary;
using Library;

using ZwSoft.ZwCAD.DatabaseServices;


namespace RENMEVIO.Model
{
    public class RENMEVIO_Format : RENMEVIO_Entity
    {
        public RENMEVIO_Format(Entity e) : base(e) { }
        public RENMEVIO_Format(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode) { }




    }
}
