/*
 * Adds a log extension that prints a CAD ErrorStatus as its enumeration name.
 */
using DTM.Profile;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.Profile
{
    public static class DrawProfileLog_Extender
    {
        public static void ErrorStatus(this DrawProfileLog log, ErrorStatus es)
        {
            log.Print(es.ToString());
        }
    }
}
