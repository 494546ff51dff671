/*
 * Prompts for one of three fixed edge kinds and stores the chosen keyword in Kind. On cancel or
 * any other non-OK status, Kind keeps its previous value.
 */
using DTM.UI;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.ApplicationServices;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;

namespace RENMEVIO.UI
{
    public class ByCommandEdgeKindSelector : IEdgeKindSelector
    {

        public string Kind { get; set; }

        protected Document doc => Core.Application.DocumentManager.MdiActiveDocument;

        public void Ask()
        {
            var toForePromptElement = new DTM_Texts().get("IDS_Select_EdgeType_prompt");

            string prompt = toForePromptElement + " [PRzedwale/Zawale/PÓłka]";

            ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions pko = new ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions(prompt, "przedwale zawale półka");

            var pr = doc.Editor.GetKeywords(pko);

            if (pr.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                return;

            // StringResult is one of the three words from the keyword string passed above.
            Kind = pr.StringResult;
        }
    }
}
