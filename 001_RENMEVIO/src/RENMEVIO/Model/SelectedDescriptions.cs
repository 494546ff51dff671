/*
 * Turns a given set of object IDs into description items, opening each in the base transaction
 * with a chosen mode and dropping IDs that are not descriptions.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using System.Collections.Generic;
using DTM.Model;
using DTM.Services;
using ZWLibrary;
using RENMEVIO.Services;

namespace RENMEVIO.Model
{
    /// <summary>
    /// Collection of Descriptions appointed by ObjectIdCollection
    /// </summary>
    class SelectedDescriptions : RENMEVIO_Descriptions
    {
        ObjectIdCollection Entities { get; set; }

        OpenMode openMode { get; set; }

        internal SelectedDescriptions(ObjectIdCollection entities, Transaction tr, OpenMode om = OpenMode.ForRead) : base( tr)
        {
            Entities = entities;
            openMode = om;
        }

        /// <summary>
        /// Passes null as the transaction to the base constructor; the open mode still defaults to
        /// read.
        /// </summary>
        internal SelectedDescriptions(ObjectIdCollection entities,  OpenMode om = OpenMode.ForRead) 
            : this( entities, null, om)
        {
          
        }

        public override List<IDTM_Item> Items
        {
            get
            {
                List<IDTM_Item> out_items = new List<IDTM_Item>();
                for ( int i=0; i < Entities.Count; i++ )
                {
                    // The as-cast turns both a null from the factory and any other wrapper type
                    // into null, so only descriptions are kept, in the ID collection's order.
                    var item = RENMEVIO_EntityFactory.Create( Entities[i], Tr, openMode) as RENMEVIO_Description;
                    if (item != null)
                    {
                        out_items.Add(item);
                    }
                }

                return out_items;

            }


        }


    }
}
