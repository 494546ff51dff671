using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace ZWLibrary
{
    // Selection sets of the active document.
    // What the user selects (Select, GetActive) is null when nothing is selected: the callers then ask otherwise.
    // What the drawing holds (All, ByLayer, ByWindow, ByCrossingPoligon, ByFilter) is an empty collection when nothing matches:
    // their callers iterate it directly.
    public static class SSGet
    {
        private const int LayerNameCode = 8; // DxfCode.LayerName

        // The user selects objects; Esc throws UserBreakError.
        public static ObjectIdCollection Select(string prompt)
        {
            var result = Editor.GetSelection(new PromptSelectionOptions { MessageForAdding = prompt });
            if (result.Status == PromptStatus.Cancel) throw new UserBreakError();
            return Selected(result);
        }

        // The pick-first (implied) selection.
        public static ObjectIdCollection GetActive() => Selected(RENMEVIO.UI.PickFirst.Get());

        public static ObjectIdCollection All() => Found(Editor.SelectAll());

        // Everything on the layers matching the name (wildcards allowed, e.g. "DTM_Description*").
        public static ObjectIdCollection ByLayer(string layerName) => ByFilter(LayerNameCode, layerName);

        // Everything inside or crossing the box.
        public static ObjectIdCollection ByWindow(Extents3d box) => Found(Editor.SelectCrossingWindow(box.MinPoint, box.MaxPoint));

        // Everything inside or crossing the polygon.
        public static ObjectIdCollection ByCrossingPoligon(Point3dCollection polygon) => Found(Editor.SelectCrossingPolygon(polygon));

        // Everything whose DXF group has the value, e.g. (DxfCode.Start, "POLYLINE").
        public static ObjectIdCollection ByFilter(DxfCode code, string value) => ByFilter((int)code, value);

        private static ObjectIdCollection ByFilter(int code, string value) =>
            Found(Editor.SelectAll(new SelectionFilter(new[] { new TypedValue(code, value) })));

        private static ObjectIdCollection Selected(PromptSelectionResult result) =>
            result != null && result.Status == PromptStatus.OK && result.Value != null && result.Value.Count > 0
                ? new ObjectIdCollection(result.Value.GetObjectIds())
                : null;

        private static ObjectIdCollection Found(PromptSelectionResult result) => Selected(result) ?? new ObjectIdCollection();

        private static Editor Editor => Application.DocumentManager.MdiActiveDocument.Editor;
    }
}
