/*
 * The DTM:Menu command loads the application's menu file through menuload. FILEDIA is set to 0
 * during the call and restored in finally, even when the command throws.
 */
namespace RENMEVIO.Commands
{
    public class DTM_Menu_cmd
    {
        [ZwSoft.ZwCAD.Runtime.CommandMethod("DTM:Menu")]
        public static void Run()
        {
            var cmd = new DTM_Menu_cmd();
            cmd.Evaluate();
        }

        private void Evaluate()
        {
            var filedia = new ZWLibrary.ZWVariable("FILEDIA");

            int last = filedia.GetAsInt();
            filedia.Set(0);

            try
            {
                // AppPath is joined by plain concatenation, so it needs a trailing separator for
                // this path to resolve.
                string menuPath = RENMEVIO_Application.AppPath + @"Menu\RENMEVIO_Menu.cuix";
                ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Command(new object[] { "_.menuload", menuPath });
            }
            finally
            {
                filedia.Set(last);
            }
        }
    }
}
