/*
 * Member-less wrapper that the entity factory returns for the RENMEVIO_profile_HLine tag; its
 * constructors only pass an entity or an opened ID to the base.
 */
using DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

using ZWLibrary;
using Library;

namespace RENMEVIO.Model
{
    /// <summary>
    /// All polylines except EDGES and AXIS 
    /// </summary>
    public class RENMEVIO_OtherCurve : RENMEVIO_Entity
    {
        public RENMEVIO_OtherCurve(Entity e) : base(e) { }
        public RENMEVIO_OtherCurve(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode) { }
        



    }
}
