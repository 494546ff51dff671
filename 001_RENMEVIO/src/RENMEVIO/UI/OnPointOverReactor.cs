/*
 * Builds tooltip text for the point under the cursor on each point-monitor event. Run creates a
 * fresh reactor per event, each with a new DTM_Item_InfoProvider. The provider is filled from the
 * pick-first selection when that prompt succeeds, otherwise from a crossing window around the
 * computed point. The provider's Text is then appended to the tooltip. The static Runs flag, set
 * by LabelingReactor, gates all of it.
 */
using DTM.Model;
using System;
using System.Linq;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.ApplicationServices;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;


namespace RENMEVIO.UI
{
    public class OnPointOverReactor
    {
        private PointMonitorEventArgs _e;
        public static bool Runs { get; set; }

        internal TextProvider _infoProvider { get; private set; }

        public OnPointOverReactor(object sender, PointMonitorEventArgs e)
        {
            _e = e;
            _infoProvider = new DTM_Item_InfoProvider();
        }

        public static void Run(object sender, PointMonitorEventArgs e)
        {
            if (!Runs) return;

            // Without a computed point there is no position to search around.
            if ( !e.Context.PointComputed) return;

            // Any exception is discarded, and the event then gets no tooltip text from this
            // handler.
            try
            {
                var reactor = new OnPointOverReactor(sender, e);

                if (SelectedObjects()) { reactor.GetSelect(); }
                else { reactor.Select(); }

                reactor.DisplayInfo();

            }
            catch { }
        }

        private static bool SelectedObjects()
        {
            // A pick-first status other than OK sends Run to the cursor-based search instead.
            if (PickFirst.Get().Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) { return false; }
            
            return true;
        }

        private void GetSelect()
        {
            var ssRes = PickFirst.Get();
            ((_infoProvider as DTM_Item_InfoProvider)).SetItems(ssRes.Value.GetObjectIds());
        }

        private void Select()
        {
            var point = _e.Context.ComputedPoint;

            short pickBox = (short)Core.Application.GetSystemVariable("PICKBOX");
            Point2d pixelsPerUnits = this._e.Context.DrawContext.Viewport.GetNumPixelsInUnitSquare(point);
            // PICKBOX is in pixels, so dividing by pixels per drawing unit gives the pickbox size
            // in units. For example, PICKBOX 3 at 10 pixels per unit gives 0.3, and the half
            // vector below makes a 0.3 by 0.3 window centred on the point.
            double offsetFactor = pickBox / pixelsPerUnits.X;

            Vector3d vetor = new Vector3d(offsetFactor / 2, offsetFactor / 2, 0);

            PromptSelectionResult ssRes = Core.Application.DocumentManager.MdiActiveDocument.Editor.SelectCrossingWindow(point - vetor, point + vetor);

            if (ssRes.Status != PromptStatus.OK) return;
            // With no hit, SetItems is never called and the provider keeps its initial state.
            if (ssRes.Value.Count <= 0) return;

            ((_infoProvider as DTM_Item_InfoProvider)).SetItems(ssRes.Value.GetObjectIds());
        }

        private void DisplayInfo()
        {
            _e.AppendToolTipText(_infoProvider.Text);
        }
    }
}
