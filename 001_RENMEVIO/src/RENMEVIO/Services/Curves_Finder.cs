/*
 * Supplies the curve items that lie inside a window. Each read of Items runs a new window
 * selection over the stored extents and wraps every selected id through the entity factory in the
 * given transaction. It keeps only the results that are RENMEVIO_Curve.
 */
using DTM.Model;
using System.Collections.Generic;
using ZWLibrary;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    class Curves_Finder : IDTM_ItemsProvider
    {
        Extents3d Bbox { get; }
        Transaction Tr { get; }

        public Curves_Finder(Extents3d bbox,Transaction tr)
        {
            Bbox = bbox;
            Tr = tr;
        }
        public List<IDTM_Item> Items 
        {
            get
            {
                // The selection runs again on every access, so the result follows the drawing's
                // current content.
                var entities = SSGet.ByWindow(Bbox);
                List<IDTM_Item> items = new List<IDTM_Item>();
                foreach (ObjectId id in entities)
                {
                    var item = RENMEVIO_EntityFactory.Create(id, Tr);
                    if (item != null)
                    {
                        if (item is RENMEVIO_Curve curve) items.Add(curve);
                    }
                }
                return items;
            }
        }
    }
}
