/*
 * Limits the axis search to a window selection: each read of Item reselects the objects inside
 * Bbox with SSGet.ByWindow, then runs the base scan over them.
 */
using RENMEVIO.Model;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public class AxisFinderInBBox : AxisFinder
    {
        public AxisFinderInBBox(Extents3d bbox, Transaction tr) : base(tr)
        {
            this.Bbox = bbox;
        }

        private Extents3d Bbox { get; set; }

        public override DTM.Model.IDTM_Item Item
        {
            get
            {
                AllItems = SSGet.ByWindow(Bbox);
                return base.Item;
            }
        }
    }
}
