/*
 * Attaches OnPointOverReactor.Run as a point-monitor handler to drawing editors and switches its
 * Runs flag. Initialize and Terminate act on the active document's editor. InitDrawingNewOrOpen
 * makes every document created afterwards attach the same handler and turn Runs on.
 */
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZwSoft;
using ZwSoft.ZwCAD.ApplicationServices;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.UI
{
    public class LabelingReactor
    {
        /// <summary>
        /// Initializes OnPointOverReactor (monitoring) with OnUserInputReactor,
        /// which is used to set OnPointOverReactor.ItemInfoProvider
        /// </summary>
        public static void Initialize()
        {
            // Removing first keeps a repeated Initialize from adding the handler twice. This works
            // because handler is one shared delegate instance.
            Core.Application.DocumentManager.MdiActiveDocument.Editor.PointMonitor -= handler;
            Core.Application.DocumentManager.MdiActiveDocument .Editor.PointMonitor += handler;
            OnPointOverReactor.Runs = true;
        }

        public static void Terminate()
        {
            Core.Application.DocumentManager.MdiActiveDocument.Editor.PointMonitor -= handler;
            // Editors of other documents keep the handler, but Run returns at once while Runs is
            // false.
            OnPointOverReactor.Runs = false;
        }

        private static PointMonitorEventHandler handler = new PointMonitorEventHandler(OnPointOverReactor.Run);

        internal static void InitDrawingNewOrOpen()
        {
            Core.Application.DocumentManager.DocumentCreated += OnDocumentNewOrOpen;
        }

        private static void OnDocumentNewOrOpen(object sender, DocumentCollectionEventArgs e)
        {
            e.Document.Editor.PointMonitor += handler;
            OnPointOverReactor.Runs = true;
        }
    }
}
