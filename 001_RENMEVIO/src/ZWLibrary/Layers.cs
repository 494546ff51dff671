using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // The layer table of the working database.
    public static class Layers
    {
        // Called as Layers.Has(name, tr) and as name.Has(tr).
        public static bool Has(this string layerName, Transaction tr) =>
            ((LayerTable)tr.GetObject(HostApplicationServices.WorkingDatabase.LayerTableId, OpenMode.ForRead)).Has(layerName);
    }
}
