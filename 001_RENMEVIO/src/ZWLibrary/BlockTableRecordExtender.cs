using System;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // The attribute definitions of a block definition.
    public static class BlockTableRecordExtender
    {
        // ids of the definition's AttributeDefinitions, in drawing order
        public static ObjectIdCollection GetAttributes(this BlockTableRecord btr, Transaction tr)
        {
            var ids = new ObjectIdCollection();
            foreach (ObjectId id in btr)
            {
                if (tr.GetObject(id, OpenMode.ForRead) is AttributeDefinition)
                    ids.Add(id);
            }
            return ids;
        }

        // the attribute definition with that tag (case-insensitive), open for read; null if there is none
        public static AttributeDefinition GetAttribute(this BlockTableRecord btr, string tag, Transaction tr)
        {
            foreach (ObjectId id in btr.GetAttributes(tr))
            {
                var definition = (AttributeDefinition)tr.GetObject(id, OpenMode.ForRead);
                if (string.Equals(definition.Tag, tag, StringComparison.OrdinalIgnoreCase))
                    return definition;
            }
            return null;
        }
    }
}
