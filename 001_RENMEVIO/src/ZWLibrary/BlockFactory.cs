using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;

namespace ZWLibrary
{
    // New block definitions of the working drawing: each drawn profile or crossection gets its own.
    public static class BlockFactory
    {
        // a new, empty block definition named prefix + the first free number (prefix1, prefix2, ...),
        // added to the block table and to the transaction, returned open for write
        public static BlockTableRecord CreatePseudoAnonymous(string prefix, Transaction tr)
        {
            var table = (BlockTable)tr.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead);
            var number = 1;
            while (table.Has(prefix + number))
                number++;

            var definition = new BlockTableRecord { Name = prefix + number };
            if (!table.IsWriteEnabled)
                table.UpgradeOpen();
            table.Add(definition);
            tr.AddNewlyCreatedDBObject(definition, true);
            return definition;
        }

        // copies every entity of source (a template block) into target, attribute definitions included
        public static ErrorStatus Clone(BlockTableRecord source, BlockTableRecord target, Transaction tr)
        {
            var ids = new ObjectIdCollection();
            foreach (ObjectId id in source)
                ids.Add(id);
            try
            {
                new BlockDef(target.ObjectId).Insert(ids, tr);
                return ErrorStatus.OK;
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception exception)
            {
                return exception.ErrorStatus;
            }
        }
    }
}
