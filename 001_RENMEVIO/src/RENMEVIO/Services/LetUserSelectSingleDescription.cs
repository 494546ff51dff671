/*
 * Keeps prompting for one entity until a description is picked or the prompt fails. On success it
 * stores the picked id, raises DescriptionSelected and returns true. Item converts the stored id
 * into a RENMEVIO_Description through the factory on every read.
 */
using DTM.Model;
using System;
using ZWLibrary;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    class LetUserSelectSingleDescription: DescriptionSelector, IDTM_ItemProvider
    {
        public LetUserSelectSingleDescription(string prompt, string invalidSelectionPrompt="") : base(prompt,invalidSelectionPrompt)
        {
        }
        public IDTM_Item Item { get => RENMEVIO_EntityFactory.Create(Description) as RENMEVIO_Description ; }

        public ObjectId Description { get; private set; }

        internal bool Select()
        {
            try
            {
                EntitySelector selector;
                do
                {
                    selector = new EntitySelector(Prompt, InvalidSelectionPrompt);
                    // Any status other than OK, such as a cancelled prompt, ends the selection
                    // with false.
                    if (selector.AskForEntity() != ZwSoft.ZwCAD.Runtime.ErrorStatus.OK)
                    {
                        return false;
                    }
                } while (!(RENMEVIO_EntityFactory.Create(selector.Selected) is RENMEVIO_Description));
                Description = selector.Selected;
                DescriptionSelected?.Invoke(selector.Selected);
                return true;
            }
            catch (UserBreakError)
            {
                return false;
            }
            catch (Exception ex)
            {
                ZWPrinter.Print(ex);
            }
            return false;
        }
    }
}
