/*
 * Holds the prompt texts and the DescriptionSelected callback shared by the single and multiple
 * description pickers. Those pickers invoke the callback with each description id they accept.
 */
using System;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    class DescriptionSelector
    {
        public Action<ObjectId> DescriptionSelected;
        public string Prompt { get; set; }
        public string InvalidSelectionPrompt { get; set; }

        internal DescriptionSelector(string prompt, string invalidSelectionPrompt = "")
        {
            Prompt = prompt;
            InvalidSelectionPrompt = invalidSelectionPrompt;
        }
    }
}
