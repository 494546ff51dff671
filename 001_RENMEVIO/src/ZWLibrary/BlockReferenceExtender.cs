using System;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // The attributes (AttributeReferences) of an inserted block, found by tag (case-insensitive, as CAD compares tags).
    public static class BlockReferenceExtender
    {
        // the attribute with that tag, open for read; null if the block has none
        public static AttributeReference GetAttribute(this BlockReference br, string tag, Transaction tr)
        {
            foreach (ObjectId id in br.AttributeCollection)
            {
                if (id.IsErased)
                    continue;
                if (tr.GetObject(id, OpenMode.ForRead) is AttributeReference attribute
                    && string.Equals(attribute.Tag, tag, StringComparison.OrdinalIgnoreCase))
                    return attribute;
            }
            return null;
        }

        // sets the text of the attribute with that tag; a block without such an attribute is left as it is
        public static void SetAttribute(this BlockReference br, string tag, string value, Transaction tr)
        {
            var attribute = br.GetAttribute(tag, tr);
            if (attribute == null)
                return;
            if (!attribute.IsWriteEnabled)
                attribute.UpgradeOpen();
            attribute.TextString = value;
        }
    }
}
