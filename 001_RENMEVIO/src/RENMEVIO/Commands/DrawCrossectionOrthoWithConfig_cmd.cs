/*
 * Registers the DTM:DrawOrthoCrossection command, which runs the inherited crossection drawing
 * steps with SelMode preset to Ortho.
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
using RENMEVIO.Model;
using RENMEVIO.Crossections;
using RENMEVIO.UI;

namespace RENMEVIO.Commands
{
    public class DrawCrossectionOrthoWithConfig_cmd : DrawCrossectionWithConfig_cmd
    {
        [CommandMethod("DTM:DrawOrthoCrossection", CommandFlags.UsePickSet)]
        public static void Run()
        {
            // The object initializer runs after the base constructor has set Normal, so Ortho
            // wins, and Initialize only ever switches to Ortho, so answering the real keyword
            // later does not reset it.
            DrawCrossectionOrthoWithConfig_cmd cmd = new DrawCrossectionOrthoWithConfig_cmd() { SelMode = Mode.Ortho };

            try
            {
                // False means a failed base setup or a cancelled prompt or dialog, and nothing is
                // drawn.
                if (!cmd.Initialize()) return;

                cmd.Evaluate();
            }
            catch (UserBreakError) { }
            catch (SystemException exception)
            {
                // A UserBreakError is swallowed above; any other system exception is printed
                // instead of propagating out of the command.
                ZWPrinter.Print(exception);
            }

        }
    }
}
