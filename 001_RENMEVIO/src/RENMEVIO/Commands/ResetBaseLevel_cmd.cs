/*
 * Sets the base level of a cross-section chosen by the user. Initialize runs the inherited
 * initialization, then asks for the target level, and stops the command if either is cancelled.
 * Each cross-section reported through CrossectionSelected is passed, together with that level, to
 * CrossectionBaseLevelSetter inside its own transaction.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using RENMEVIO.Commands.SubCommands;
using RENMEVIO.Model;
using RENMEVIO.Services.ZWCAD;
using DTM.Model;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;


namespace RENMEVIO.Commands
{
    public class ResetBaseLevel_cmd :
        EditCrossection_cmd
    {
        #region properties

        /// <summary>
        /// Target level typed by the user, reused for every later CrossectionSelected call.
        /// </summary>
        private double BaseLevel { get; set; }

        protected override string AskForCrossectionPrompt
        {
            get { return texts.get("IDS_Crossection_ResetBaseLevel_SelectCrossection_prompt"); }
        }

        protected override string InvalidCrossectionSelectedPrompt
        {
            get
            {
                return texts.get(
                    "IDS_Crossection_ResetBaseLevel_InvalidSelection_prompt");
            }
        }

        #endregion properties

        #region life cicle
        [CommandMethod("DTM:ChangeLevel")]
        public static void Run()
        {
            ResetBaseLevel_cmd cmd = new ResetBaseLevel_cmd();
            if (!cmd.Initialize()) return;
            cmd.Evaluate();
        }

        private ResetBaseLevel_cmd()
        {
            this.CrossectionSelected +=
                this.ResetBaseLevel;
        }

        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;
            if (!this.AskForTargetLevel()) return false;
            return true;

        }

        #endregion life cicle

        #region implementation

        private void ResetBaseLevel(ObjectId id)
        {
            using (var tr = this.doc.TransactionManager.StartTransaction())
            {
                // The model object is built only to check that the id is a cross-section. The
                // setter itself works from the id and the transaction.
                var crossection = RENMEVIO_EntityFactory.Create(id, tr)
                    as RENMEVIO_Crossection;
                // Other entities are ignored, though the transaction is still committed.
                if (crossection != null)
                {
                    var setter = new RENMEVIO.Services.CrossectionBaseLevelSetter(
                            this.BaseLevel,
                            id,
                            tr);
                    setter.Evalute();
                }
                tr.Commit();
            }
        }

        private bool AskForTargetLevel()
        {
            var selector = new ZWLibrary.DoubleSelector(
                    texts.get("IDS_Crossection_BaseLevel_prompt"));

            // Any status other than OK, such as a cancel, ends the command before Evaluate.
            if (selector.Evaluate() != ErrorStatus.OK) return false;

            this.BaseLevel = selector.Selected();

            return true;
        }

        #endregion implementation
    }
}
