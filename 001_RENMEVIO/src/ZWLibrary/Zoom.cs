using ZwSoft.ZwCAD.ApplicationServices.Core;

namespace ZWLibrary
{
    public static class Zoom
    {
        // Zooms the active view to the drawing's extents.
        public static void Extends() => Application.DocumentManager.MdiActiveDocument.Editor.Command("_.ZOOM", "_E");
    }
}
