/*
 * For each point of an axis, looks up the closest stored point in 2D from a new PointsRepo and
 * returns those items. A null axis id gives an empty list.
 */
using DTM.Model;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using System.Collections.Generic;

namespace RENMEVIO.Services
{
    internal class PointsOnAxis : IDTM_ItemsProvider
    {
        ObjectId Ax;
        Transaction Tr;
        internal PointsOnAxis(ObjectId ax, Transaction tr)
        {
            this.Ax = ax;
            this.Tr = tr;
        }
        public List<IDTM_Item> Items 
        {
            get 
            {
                List<IDTM_Item> items = new List<IDTM_Item>();
                if (Ax.IsNull) return items; 
                PointsRepo repo = new PointsRepo();
                var ax = new RENMEVIO_Axis(Ax, Tr, OpenMode.ForRead);
                foreach (DTM.Model.Point item in ax.Points)
                {
                    // Axis points with no match are skipped, so the result can be shorter than the
                    // axis point list. One stored point can appear twice if it is the closest
                    // match for two axis points.
                    var key = repo.Get2DClosest(item);
                    if (key.HasValue) items.Add(key.Value);
                }
                return items;
            }

        }
    }
}
