/*
 * Supplies layers by name, copying a missing layer from a template drawing into the working
 * database before handing it out. GetOrCreate checks the current drawing first, imports the layer
 * on a miss, and then returns it through the layer helper. Import reads the template into a side
 * database, finds the layer record and clones it across. Tr must be set before calling
 * GetOrCreate, and the two steps share the layer name through the Name field.
 */
using DTM.Services;
using System.IO;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;

namespace RENMEVIO.Services.ZWCAD
{
    public class ImportFromTemplateLayerProvider : ILayerProvider
    {
        public ImportFromTemplateLayerProvider(string templatePath)
        {
            TemplatePath = templatePath;
        }

        private string TemplatePath { get; set; }
        private string Name { get; set; }

        public OpenMode OpenMode { get; set; }
        public Transaction Tr { get; set; }

        public LayerTableRecord GetOrCreate(string layerName)
        {
            // Import reads the layer name from this field, so it has to be set before any import.
            Name = layerName;
            if (!Layers.Has(Name, Tr))
            {
                // Any import failure, such as a missing file or a layer the template lacks,
                // returns null instead of a layer.
                if (Import(HostApplicationServices.WorkingDatabase, out ObjectId id) != ErrorStatus.OK)
                    return null;
            }
            return Layer.GetOrCreate(Name);
        }

        public ErrorStatus Import(Database dwgdb, out ObjectId id)
        {
            id = ObjectId.Null;
            if (!File.Exists(TemplatePath)) return ErrorStatus.FileNotFound;

            try
            {
                // This database is built without default objects and is used only to read the
                // template.
                using (Database existingBlocksDb = new Database(false, true))
                {
                    // The template is opened while others may still read it, and the trailing
                    // empty string is the password argument.
                    existingBlocksDb.ReadDwgFile(TemplatePath, FileShare.Read, true, "");
                    ObjectId layer;
                    using (Transaction tx = existingBlocksDb.TransactionManager.StartTransaction())
                    {

                        LayerTable lt = tx.GetObject(existingBlocksDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                        if (!lt.Has(Name))
                            return ErrorStatus.KeyNotFound;

                        layer = lt[Name];
                        tx.Commit();
                    }
                    ObjectIdCollection objIdCol = new ObjectIdCollection(new ObjectId[] { layer });
                    IdMapping mapping = new IdMapping();
                    // With Ignore, an existing record of the same name in the target is kept and
                    // not overwritten.
                    existingBlocksDb.WblockCloneObjects(objIdCol, dwgdb.LayerTableId, mapping, DuplicateRecordCloning.Ignore, false);
                    // The mapping gives the id of the layer in the working database.
                    id = mapping[layer].Value;
                }
                return ErrorStatus.OK;
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception exc)
            {
                return exc.ErrorStatus;
            }
        }
    }
}
