using System;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // The ObjectId of the working database's object with the given handle (hex, as Handle.ToString() gives it);
    // ObjectId.Null when there is no such object.
    public class ZWObjectId
    {
        public ZWObjectId(string handle) => Id = Find(handle);

        // As above, and Null as well when the object cannot be opened in tr (erased).
        public ZWObjectId(string handle, Transaction tr)
            : this(handle)
        {
            if (!Opens(Id, tr)) Id = ObjectId.Null;
        }

        public ObjectId Id { get; }

        private static ObjectId Find(string handle)
        {
            try
            {
                return HostApplicationServices.WorkingDatabase.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0);
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
                return ObjectId.Null;
            }
        }

        private static bool Opens(ObjectId id, Transaction tr)
        {
            if (!id.IsValid || id.IsErased) return false;
            try
            {
                return tr.GetObject(id, OpenMode.ForRead) != null;
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
                return false;
            }
        }
    }
}
