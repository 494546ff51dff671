/*
 * Turns a selection into point items. Each selected entity that the factory recognises as a point
 * is replaced by the repository point closest to it in plan. The list therefore holds repository
 * entries, not the selected objects themselves.
 */
using DTM.Model;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using RENMEVIO.Model;

namespace RENMEVIO.Services
{
    class SelectedPoints : SelectedItemsProvider_base
    {
        internal SelectedPoints(ObjectIdCollection entities, Transaction tr) : base(entities, tr)
        {
        }

        internal SelectedPoints(ObjectIdCollection entities) : base(entities)
        {
        }

        public override List<IDTM_Item> Items
        {
            get
            {
                List<IDTM_Item> list = new List<IDTM_Item>();
                PointsRepo pr = new PointsRepo();
                for (int i = 0; i < Entities.Count; i++)
                {
                    // Selected entities that are not points are skipped.
                    RENMEVIO_Point p = RENMEVIO_EntityFactory.Create(Entities[i], Tr) as RENMEVIO_Point;
                    if (p != null)
                    {
                        list.Add(pr.Get2DClosest(p.Position));
                    }
                }
                return list;
            }
        }
    }
}
