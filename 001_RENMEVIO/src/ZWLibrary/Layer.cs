using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // One layer of the working database.
    public static class Layer
    {
        // The layer, created if missing, open for write in the current (top) transaction so that the caller can set
        // its properties; with no transaction running, it is created in a transaction of its own.
        public static LayerTableRecord GetOrCreate(string name) =>
            Blocks.InTopTransaction(tr => GetOrCreate(name, HostApplicationServices.WorkingDatabase, tr));

        private static LayerTableRecord GetOrCreate(string name, Database db, Transaction tr)
        {
            var table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
            if (table.Has(name)) return (LayerTableRecord)tr.GetObject(table[name], OpenMode.ForWrite);

            table.UpgradeOpen();
            var layer = new LayerTableRecord { Name = name };
            table.Add(layer);
            tr.AddNewlyCreatedDBObject(layer, true);
            return layer;
        }
    }
}
