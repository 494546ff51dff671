/*
 * Turns an already-gathered set of entity ids into items. The base keeps the ids and a
 * transaction, which the one-argument constructor leaves null. PreselectedItems converts every id
 * with the entity factory on each read of Items.
 */
using DTM.Model;
using System.Collections.Generic;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    abstract class SelectedItemsProvider_base : IDTM_ItemsProvider
    {
        public Transaction Tr { get; set; }
        protected ObjectIdCollection Entities { get; set; }
        internal SelectedItemsProvider_base(ObjectIdCollection entities, Transaction tr)
        {
            this.Tr = tr;
            Entities = entities;
        }
        internal SelectedItemsProvider_base(ObjectIdCollection entities):this(entities,null)
        {
        }
        public abstract List<IDTM_Item> Items { get; }
    }
    class PreselectedItems : SelectedItemsProvider_base
    {
        internal PreselectedItems(ObjectIdCollection entities, Transaction tr) : base(entities,tr) { }

        public override List<IDTM_Item> Items 
        {
            get
            {
                List<IDTM_Item> items = new List<IDTM_Item>();
                foreach (ObjectId id in Entities)
                {
                    // Factory results are added without a null check, so an id the factory returns
                    // null for becomes a null entry in the list.
                    items.Add(RENMEVIO_EntityFactory.Create(id, Tr));
                }
                return items;
            }
        }

    }
}
