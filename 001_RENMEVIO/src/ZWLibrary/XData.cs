using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // Extended data of one registered application on an object.
    public static class XData
    {
        /// <summary>
        /// Group code 1001, which names the application at the head of its xdata.
        /// </summary>
        private const int RegAppNameCode = (int)DxfCode.ExtendedDataRegAppName;

        // The object's xdata for the application, (1001, app) first; null when it has none.
        public static ResultBuffer Get(DBObject obj, string app) => obj?.GetXDataForApplication(app);

        // Replaces the object's xdata for the application with rb: registers the application in the RegAppTable when
        // missing, puts (1001, app) first when rb does not start with it, and opens the object for write if needed.
        public static void Save(DBObject obj, ResultBuffer rb, string app, Transaction tr)
        {
            // The application must be registered before xdata naming it can be set. An object not
            // yet in a database has no Database, so the working database is used.
            Register(obj.Database ?? HostApplicationServices.WorkingDatabase, app, tr);
            // An object not yet in a database has a null id and is not upgraded.
            if (!obj.ObjectId.IsNull && !obj.IsWriteEnabled) obj.UpgradeOpen();
            obj.XData = StartingWithApp(rb, app);
        }

        private static void Register(Database db, string app, Transaction tr)
        {
            var table = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
            // When the application is already registered, the table stays read-only.
            if (table.Has(app)) return;

            table.UpgradeOpen();
            var record = new RegAppTableRecord { Name = app };
            table.Add(record);
            tr.AddNewlyCreatedDBObject(record, true);
        }

        private static ResultBuffer StartingWithApp(ResultBuffer rb, string app)
        {
            var values = new List<TypedValue>();
            foreach (TypedValue value in rb)
                values.Add(value);

            // rb is returned unchanged when it already starts with (1001, app). Otherwise a new
            // buffer gets it prepended: (1000, "x") becomes (1001, app), (1000, "x"); an empty rb
            // becomes just (1001, app).
            if (values.Count > 0 && values[0].TypeCode == RegAppNameCode && (values[0].Value as string) == app) return rb;

            values.Insert(0, new TypedValue(RegAppNameCode, app));
            return new ResultBuffer(values.ToArray());
        }
    }
}
