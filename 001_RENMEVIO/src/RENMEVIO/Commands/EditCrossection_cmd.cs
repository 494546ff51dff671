/*
 * Serves as a base for commands that repeatedly ask the user to pick a crossection and hand each
 * valid pick to the CrossectionSelected subscribers. Evaluate loops until the selector returns a
 * non-OK status or a UserBreakError ends it. Picks that are not crossections are ignored and the
 * prompt repeats. Derived classes supply the two prompt texts.
 */
using System;
using DB = ZwSoft.ZwCAD.DatabaseServices;
using ED = ZwSoft.ZwCAD.EditorInput;
using GE = ZwSoft.ZwCAD.Geometry;
using System.Windows.Forms;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;

using INT = ZwSoft.ZwCAD.DatabaseServices.IntegerOptions;

using MR = ZwSoft.ZwCAD.Customization.MacroRoot;

using ZWLibrary;
using ZwSoft.ZwCAD.Colors;

using DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using DTM.Services;
using RENMEVIO.Model;
using RENMEVIO.Services;

namespace RENMEVIO.Commands
{
    public abstract class EditCrossection_cmd : DTM_cmd_base
    {
        /// <summary>
        /// Invoked once per accepted pick, running subscribers in the order they were added.
        /// </summary>
        protected Action<ObjectId> CrossectionSelected;

        protected abstract string AskForCrossectionPrompt { get; }
        protected abstract string InvalidCrossectionSelectedPrompt { get; }
        protected ZwSoft.ZwCAD.ApplicationServices.Document doc => ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

        protected override void Evaluate()
        {
            try
            {
                base.Evaluate();

                while (true)
                {
                    EntitySelector select = new EntitySelector(AskForCrossectionPrompt, InvalidCrossectionSelectedPrompt);
                    if (select.AskForEntity() != ErrorStatus.OK) return;

                    if (RENMEVIO_EntityFactory.Create(select.Selected) is RENMEVIO_Crossection)
                    {
                        CrossectionSelected?.Invoke(select.Selected);
                    }
                }
            }
            catch (UserBreakError) { }
            catch (System.Exception ex)
            {
                ZWPrinter.Print(ex);
            }
        }
    }
}
