using ZwSoft.ZwCAD.DatabaseServices;
using DTM.Model;

namespace RENMEVIO.Model
{
    /// <summary>
    /// Use case: 
    /// - Create using a factory {RENMEVIO_EntityFactory} needs ObjectId of entity in db
    /// </summary>
    public abstract class RENMEVIO_Entity : IDTM_Item
    {


        /// <summary>
        /// Stays null when built from an Entity; only the ObjectId constructor sets it.
        /// </summary>
        protected Transaction tr = null;


        /// <summary>
        /// As "Entity"
        /// </summary>
        public virtual Entity entity { get; set; }


        public RENMEVIO_Entity(Entity entity)
        {
            this.entity = entity;
        }

        public RENMEVIO_Entity(ObjectId id, Transaction tr, OpenMode mode)
        {
            this.tr = tr;
            // An object that is not an Entity leaves entity null.
            this.entity = tr.GetObject(id, mode) as Entity;
        }


    }
}
