using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // An existing block definition that entities are copied into.
    public class BlockDef
    {
        private readonly ObjectId _id;

        public BlockDef(ObjectId blockDefId) => _id = blockDefId;

        // deep-clones the entities into the definition; the originals stay where they are
        public void Insert(ObjectIdCollection ids, Transaction tr)
        {
            if (ids.Count == 0)
                return;
            var definition = tr.GetObject(_id, OpenMode.ForRead);
            using (var mapping = new IdMapping())
                definition.Database.DeepCloneObjects(ids, _id, mapping, false);
        }
    }
}
