using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    public static class Cmd
    {
        // Runs a command and waits for it to end (acedCmd style): rb holds the command name, then its answers
        // (texts, points); the command's further prompts are answered by the user.
        public static void ExecuteSynchronously(ResultBuffer rb)
        {
            var args = new List<object>();
            foreach (TypedValue value in rb)
                args.Add(value.Value);

            Application.DocumentManager.MdiActiveDocument.Editor.Command(args.ToArray());
        }
    }
}
