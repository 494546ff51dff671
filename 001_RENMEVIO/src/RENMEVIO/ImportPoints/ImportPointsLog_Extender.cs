/*
 * Adds ImportPointsLog extension methods that turn a ZwCAD ErrorStatus into text, logging it as an
 * error or printing it after a template path.
 */
using DTM.UI.ImportPoints;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.ImportPoints
{
    public static class ImportPointsLog_Extender
    {
        public static void Error(this ImportPointsLog log, ErrorStatus es)
        {
            log.Error(es.ToString());
        }
        public static void FailedToImportTemplate(this ImportPointsLog log, string path, ErrorStatus es)
        {
            log.Print("Failed to import template: " + path + es.ToString());
        }
    }
}
