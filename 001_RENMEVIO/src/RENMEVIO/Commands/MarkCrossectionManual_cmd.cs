/*
 * Runs the inherited cross-section marking workflow as DTM:MANUALMARKCS. It also subscribes the
 * inherited SetAxisLayer handler to EditComplete, so that handler runs after the edit finishes.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using RENMEVIO.Commands.SubCommands;
using DTM.Model;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;
using RENMEVIO.Services.ZWCAD;



namespace RENMEVIO.Commands
{
    public class MarkCrossectionManual_cmd
        : MarkCrossection_cmd
    {
        #region life cycle
        [CommandMethod("DTM:MANUALMARKCS")]
        public static void Run()
        {
            MarkCrossectionManual_cmd cmd =
                new MarkCrossectionManual_cmd();
            if (!cmd.Initialize()) return;
            cmd.Evaluate();
        }

        protected MarkCrossectionManual_cmd()
        {
            this.EditComplete += this.SetAxisLayer;
        }

        #endregion life cycle
    }
}
