/*
 * Prints the text of the license held in the static DTM_cmd_base.License, such as the one
 * installed at module load.
 */
using ZwSoft.ZwCAD.Runtime;
using License;
using ZWLibrary;
namespace RENMEVIO_Tests.Commands
{
    public class Dev_cmd_CheckLicense : RENMEVIO.Commands.DTM_cmd_base
    {
        [CommandMethod("DTM:dev_checkLicense")]
        public static void Run()
        {
            var command = new Dev_cmd_CheckLicense();
            ZWPrinter.Print(License.ToString());
        }

    }
}
