/*
 * Returns the active document's implied (pick-first) selection, meaning the objects selected
 * before a command ran.
 */
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.ApplicationServices.Core;
namespace RENMEVIO.UI
{
    public class PickFirst
    {
        public static PromptSelectionResult Get()
        { 
            return Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied();
        }

    }
}
