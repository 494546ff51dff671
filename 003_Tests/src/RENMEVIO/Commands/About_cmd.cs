using System;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;
namespace RENMEVIO.Commands
{
    public class About_cmd
    {
        /// <summary>
        /// Registers the ZWCAD command DTM:About, which prints the application name and version.
        /// </summary>
        [CommandMethod("DTM:About")]
        public static void Run()
        {
            var command = new About_cmd();
            command.Evaluate();
        }
        public void Evaluate()
        {
            ZWPrinter.NewLine();
            ZWPrinter.Print(RENMEVIO_Application.FullName + " " + RENMEVIO_Application.Version);
            ZWPrinter.NewLine();
            ZWPrinter.Print($"Copyright © 2000 — 2026 by Przykładowa Firma Programistyczna");
        }
    }
}
