// Stand-in for ZWCAD: ZwSoft.ZwCAD.Internal (EntLast) and the namespaces the plug-in only names in using directives.
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZwSoft.ZwCAD.Internal
{
    public static class Utils
    {
        // The last entity appended to the active drawing; ObjectId.Null when there is none.
        public static ObjectId EntLast()
        {
            var db = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database ?? HostApplicationServices.WorkingDatabase;
            return db == null ? ObjectId.Null : db.LastEntityId;
        }
    }
}

namespace ZwSoft.ZwCAD.Internal.BoundaryRepresentation
{
    // Only makes the namespace exist (the plug-in has a using directive for it).
    internal static class NamespaceMarker
    {
    }
}

namespace ZwSoft.ZwCAD.BoundaryRepresentation
{
    // Only makes the namespace exist (the plug-in has a using directive for it).
    internal static class NamespaceMarker
    {
    }
}
