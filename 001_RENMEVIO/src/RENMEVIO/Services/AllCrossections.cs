/*
 * Builds the list of cross-section axes from a given set of drawing object ids and labels each
 * axis with the nearest description text. The list is built once, on the first read of Items,
 * inside the transaction passed to the constructor. Later reads return the same cached list.
 */
using DTM.Model;
using System.Collections.Generic;
using RENMEVIO.Model;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    internal class AllCrossections : RENMEVIO_Crossections
    {
        /// <summary>
        /// Cache for Items; it stays null until the first read builds it.
        /// </summary>
        private List<IDTM_Item> _items;

        /// <summary>
        /// Ids to scan. Changing this after the first read of Items has no effect, because the list
        /// is already cached.
        /// </summary>
        protected ObjectIdCollection AllItems { get; set; }


        public AllCrossections(Transaction tr, ObjectIdCollection allItems) : base(tr)
        {
            AllItems = allItems;
        }



        public override List<IDTM_Item> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new List<IDTM_Item>();
                    // One description lookup is created per build and shared by every axis in the
                    // loop.
                    AllDescriptions Descriptions = new AllDescriptions(Tr);

                    foreach (ObjectId item in AllItems)
                    {
                        RENMEVIO_Entity entity = RENMEVIO_EntityFactory.Create(item, Tr);
                        // Ids the factory can't map give null and are skipped. Recognised entities
                        // that aren't cross-section axes are also left out.
                        if (entity != null)
                        {
                            if (entity is RENMEVIO_CrossectionAxis csa)
                            {
                                // The label comes from the description closest to the middle
                                // vertex. For example, 5 points take index 2, and 4 points also
                                // take index 2 through integer division.
                                csa.Label = Descriptions.GetClosest(csa.Points[csa.Points.Count / 2]).Text;
                                _items.Add(entity);
                            }

                        }
                    }


                }

                return _items;
            }
        }


    }
}
