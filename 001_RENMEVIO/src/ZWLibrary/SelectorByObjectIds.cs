using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    public static class SelectorByObjectIds
    {
        // Makes the objects the pick-first (implied) selection of the active document.
        public static void Select(ObjectIdCollection ids)
        {
            var selection = new List<ObjectId>();
            foreach (ObjectId id in ids)
                selection.Add(id);

            Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(selection.ToArray());
        }
    }
}
