using System.IO;
using System.Linq;
using ZwCAD;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace RENMEVIO.Tests
{
    // Loads RENMEVIO.dll into the ZWCAD stand-in's host in-process, as `mono ZwCAD.exe [drawing] RENMEVIO.dll` does,
    // then types the given lines at the command line and returns what the host printed.
    public class PluginHost
    {
        public static string PluginPath => Path.Combine(Path.GetDirectoryName(typeof(PluginHost).Assembly.Location), "RENMEVIO.dll");

        public StringWriter Output { get; } = new StringWriter();

        // The objects the user has selected before typing the first command (the pick-first set), chosen by a filter.
        public TypedValue[] PickFirst { get; set; }

        public string Run(string drawing, params string[] lines)
        {
            var host = new Host(new StringReader(string.Join("\n", lines.Concat(new[] { "QUIT" })) + "\n"), Output);
            host.Open(drawing);
            host.NetLoad(PluginPath);
            host.RaiseIdle();
            if (PickFirst != null)
            {
                var editor = Application.DocumentManager.MdiActiveDocument.Editor;
                editor.SetImpliedSelection(editor.SelectAll(new SelectionFilter(PickFirst)).Value.GetObjectIds());
            }
            host.Run();
            return Output.ToString();
        }

        public static string Start(string drawing, params string[] lines) => new PluginHost().Run(drawing, lines);
    }
}
