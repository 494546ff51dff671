/*
 * Selects the point blocks lying on a chosen axis curve. The constructor chains events: a valid
 * pick from the curve selector feeds AxisSelected, which finds the points. PointsSelected then
 * both makes the editor selection and prints the count. AskForAxis skips the prompt when a curve
 * is already preselected.
 */
using System;
using System.Linq;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

using Library;
using ZWLibrary;

using DTM.Model;

using RENMEVIO.Model;
using RENMEVIO.Services;
using RENMEVIO.Services.Points;
using RENMEVIO.Services.Decorators;
using RENMEVIO.UI;

namespace RENMEVIO.Commands
{
    public class SelectPointsByAxis_cmd : DTM_Item_base_cmd
    {
        protected Action<ObjectId> AxisSelected;
        /// <summary>
        /// Public so outside code can attach further handlers to the found point ids.
        /// </summary>
        public Action<ObjectIdCollection> PointsSelected;

        [CommandMethod("DTM:SelectPoints")]
        public static void Run()
        {
            SelectPointsByAxis_cmd cmd = new SelectPointsByAxis_cmd();
            if (!cmd.Initialize()) return;

            cmd.Evaluate();
        }

        public SelectPointsByAxis_cmd() : base()
        {
            CurveSelector = new DTM_CurveSelector( texts.get("IDS_SelectPointByAxis_prompt") );
            CurveSelector.ValidEntitySelected += CurveSelected;
            AxisSelected += FindPointsToSelection;
            PointsSelected += MakeSelection;
            PointsSelected += DisplaySelectedPointsCount;
        }

        protected override void Evaluate()
        {
            AskForAxis();
        }

        DTM_CurveSelector CurveSelector { get; set; }

        protected virtual void AskForAxis()
        {
            IDTM_Curve_provider presel = new DTM_CurvePreSelected();
            // A valid preselected curve is used directly and the prompt is never shown.
            if ( presel.Selected.IsValid )
            {
                AxisSelected?.Invoke(presel.Selected);
                return;
            }
            CurveSelector.Ask();
        }

        void CurveSelected() => AxisSelected?.Invoke(CurveSelector.Selected);

        void FindPointsToSelection(ObjectId polyline)
        {
            // The transaction stays open while the PointsSelected handlers run, and is committed
            // only after them.
            _tr.StartTransaction();

            ObjectIdCollection selectedPoints = new ObjectIdCollection();

            PointsOnAxis selector = new PointsOnAxis(polyline, _tr.Tr);

            AllPoints pois = new AllPoints(_tr.Tr);

            selector.Items.ForEach(i =>
            {
                RENMEVIO_Point point = pois.Get((Point)i);
                // Items without a matching point block are skipped, so the count can be lower than
                // the number of items found on the axis.
                if (point != null)
                {
                    selectedPoints.Add(point.entity.ObjectId);
                }
            });

            PointsSelected?.Invoke(selectedPoints);
            _tr.CommitTransaction();
        }

        void MakeSelection(ObjectIdCollection selectedPoints)
        {
            PointsSelector selector = new PointsSelector(selectedPoints);
            selector.Select();
        }

        void DisplaySelectedPointsCount(ObjectIdCollection selectedPoints)
        {
            // The count is printed even when it is zero.
            ZWPrinter.Print( texts.get("IDS_SelectPointByAxis_summary") + selectedPoints.Count );
        }
    }
}
