/*
 * Writes messages to a Logger, each preceded by a line break; Error prints exactly as Print does.
 */
using Library;
using System;

namespace DTM.UI.ImportPoints
{
    public class ImportPointsLog
    {
        public ImportPointsLog(Logger l)
        {
            log = l;
        }

        private Logger log;

        public void Error(String msg)
        {
            Print(msg);
        }

        public void Print(String msg)
        {
            log.Print(Environment.NewLine);
            log.Print(msg);
        }
    }
}
