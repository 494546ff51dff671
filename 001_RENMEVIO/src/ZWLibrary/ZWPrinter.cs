using System;
using ZwSoft.ZwCAD.ApplicationServices.Core;

namespace ZWLibrary
{
    // Writes to the ZWCAD command line. Print adds no line break; NewLine starts a new line.
    public static class ZWPrinter
    {
        public static void Print(object message) => Write(TextOf(message));

        public static void NewLine() => Write(Environment.NewLine);

        // string as is; an exception by its message; anything else (ErrorStatus, numbers) by ToString().
        private static string TextOf(object message)
        {
            switch (message)
            {
                case null:
                    return "";
                case string text:
                    return text;
                case System.Exception exception:
                    return exception.Message;
                default:
                    return message.ToString();
            }
        }

        private static void Write(string text)
        {
            var editor = Application.DocumentManager?.MdiActiveDocument?.Editor;
            if (editor != null)
                editor.WriteMessage(text);
            else
                Console.Write(text);
        }
    }
}
