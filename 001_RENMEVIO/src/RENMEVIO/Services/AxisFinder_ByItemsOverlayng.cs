/*
 * Picks the axis that a set of overlaying items lies on. With no axes it returns null and with one
 * axis that axis; otherwise the first item with a usable position decides, and the axis whose
 * closest point lies nearest to it in 2D wins.
 */
using System;
using System.Linq;
using RENMEVIO.Model;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    internal class AxisFinder_ByItemsOverlayng : IDTM_ItemProvider
    {
        private DTM.Model.IDTM_ItemsProvider Overlayings { get; }
        private Transaction Tr { get; }

        internal AxisFinder_ByItemsOverlayng(DTM.Model.IDTM_ItemsProvider overlayings, Transaction tr)
        {
            this.Overlayings = overlayings;
            this.Tr = tr;
        }

        public virtual DTM.Model.IDTM_Item Item
        {
            get
            {
                DTM.Model.IDTM_ItemsProvider axisProvider = new RENMEVIO.Model.AllAxis(this.Tr);
                if (axisProvider.Items.Count == 0) return null;
                if (axisProvider.Items.Count == 1) return axisProvider.Items.First();

                foreach (var rpItem in this.Overlayings.Items)
                {
                    DTM.Model.Point pExt = new DTM.Model.Point();
                    // Cases are tried in order, so the first matching type supplies the position;
                    // an item of no listed type keeps the new point and is then tested by the X
                    // check.
                    switch (rpItem)
                    {
                        case RENMEVIO_Point p: pExt = p.Position;break;
                        case DTM.Model.IDescription p: pExt = p.Position; break;
                        case DTM.Model.Point p: pExt = p; break;
                    }

                    if (Math.Abs(pExt.X) < 0.00001) { continue; }

                    // If no axis yields a closest point, the first axis is returned; for example,
                    // closest points 3.0 and 1.5 units away pick the second axis.
                    double dist = double.MaxValue;
                    var calculatorAxis = axisProvider.Items[0] as DTM.Model.IAxis;
                    foreach (var axisItem in axisProvider.Items)
                    {
                        var axis = axisItem as DTM.Model.IAxis;
                        var closestPExt = axis.GetClosestPoint(pExt);
                        if (closestPExt.HasValue)
                        {
                            var calcDist = closestPExt.Value.Distance2D(pExt);
                            if (calcDist < dist)
                            {
                                dist = calcDist;
                                calculatorAxis = axis;
                            }
                        }

                    }

                    return calculatorAxis;
                }
                return null;
            }
        }
    }
}
