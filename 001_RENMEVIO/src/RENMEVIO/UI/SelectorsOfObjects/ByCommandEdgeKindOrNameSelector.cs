/*
 * Asks the user for an edge kind using keywords read from Edges.cfg and stores the chosen config's
 * Name in Kind. Typed text is accepted as well as the listed keywords, and either is mapped to a
 * config through ConfigByKWord. A prompt that does not return OK leaves Kind unchanged.
 */
using DTM.UI;
using Library;
using ZwSoft.ZwCAD.ApplicationServices;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;

namespace RENMEVIO.UI
{
    public class ByCommandEdgeKindOrNameSelector : IEdgeKindSelector
    {
        public string Kind { get; set; }

        protected Document doc => Core.Application.DocumentManager.MdiActiveDocument;

        public void Ask()
        {

            ITextProvider texts = new DTM.UI.DTM_Texts();

            var toForePromptElement = texts.get("IDS_Select_EdgeType_prompt");
            var toMiddlePromptElement = texts.get("IDS_Select_EdgeTypeOrName_prompt");

            // The same keywords appear twice: joined by "/" inside brackets for display, and
            // joined by spaces as the keyword list.
            string prompt = toForePromptElement + " [" + edgesConfigs.Kwords("/") + "]" + toMiddlePromptElement;

            string keywords = edgesConfigs.Kwords(" ");

            ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions pko = new ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions(prompt, keywords);
            pko.AllowArbitraryInput = true;

            var pr = doc.Editor.GetKeywords(pko);

            if (pr.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                return;

            Config cfg = edgesConfigs.ConfigByKWord(pr.StringResult);

            Kind = cfg.Name;
        }

        /// <summary>
        /// Loaded per instance at construction. The path is a plain concatenation, so AppDataPath
        /// must end with a separator.
        /// </summary>
        DTM.Model.EdgesConfigs edgesConfigs { get; set; }
            = DTM.Model.EdgesConfigs.Load(RENMEVIO_Application.AppDataPath + @"Edges.cfg");
    }
}
