/*
 * Implements DTM:RescaleCrossection, which rescales crossections the user picks one after another
 * in the inherited selection loop. For each pick the current scale is read first. On the first
 * pick only, the target scale is then chosen in a dialog, and CrossectionRescaler converts from
 * the current to the target scale. The target stays fixed for the rest of the command.
 */
using DB = ZwSoft.ZwCAD.DatabaseServices;
using ED = ZwSoft.ZwCAD.EditorInput;
using GE = ZwSoft.ZwCAD.Geometry;
using System.Windows.Forms;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

using INT = ZwSoft.ZwCAD.DatabaseServices.IntegerOptions;

using MR = ZwSoft.ZwCAD.Customization.MacroRoot;

using ZWLibrary;
using ZwSoft.ZwCAD.Colors;

using DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using DTM.Services;
using RENMEVIO.Model;
using RENMEVIO.Services;
using DTM.UI;
using DTM.UI.KWordSelector;

namespace RENMEVIO.Commands
{
    public class ReScaleCrossection_cmd : EditCrossection_cmd
    {
        private double BaseScale { get; set; }
        private double? TargetScale { get; set; }

        [CommandMethod("DTM:RescaleCrossection")]
        public static void Run()
        {
            ReScaleCrossection_cmd cmd = new ReScaleCrossection_cmd();

            cmd.Evaluate();
        }

        private ReScaleCrossection_cmd() : base()
        {
            // Subscription order matters: SetBaseScale must run before RescaleCrossetion, which
            // uses BaseScale both as the dialog default and as the source scale.
            CrossectionSelected += SetBaseScale;
            CrossectionSelected += RescaleCrossetion;
        }

        protected override string AskForCrossectionPrompt => texts.get("IDS_Crossection_Rescale_SelectCrossection_prompt");

        protected override string InvalidCrossectionSelectedPrompt => texts.get("IDS_Crossection_Rescale_InvalidSelection_prompt");

        private void SetBaseScale(ObjectId e)
        {
            BaseScale = new ScaleFromCrossection(e).Scale;
        }

        private void RescaleCrossetion(ObjectId e)
        {
            // Cancelling the dialog throws UserBreakError, which the inherited Evaluate catches,
            // ending the selection loop.
            if (!TargetScale.HasValue) AskForTargetScale();

            using (var tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                if (RENMEVIO_EntityFactory.Create(e, tr) is RENMEVIO_Crossection crossection)
                {
                    new CrossectionRescaler(BaseScale, TargetScale.Value, e, tr).Evalute();
                }

                tr.Commit();
            }
        }

        private void AskForTargetScale()
        {
            string message = texts.get("IDS_Crossection_Rescale_Scale_header");
            // Offers ScalesList.Scales with the current scale, converted to text, passed as the
            // default.
            KWordSelectorByDlg dlg = new KWordSelectorByDlg(texts, message, ScalesList.Scales, ScaleConverter.ScaleToText(BaseScale));

            if (dlg.ShowDialog() != DialogResult.OK) throw new UserBreakError();

            TargetScale = ScaleConverter.ToScaleFactor(dlg.Selected);
        }
    }
}
