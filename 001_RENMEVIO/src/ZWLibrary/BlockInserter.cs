/*
 * Adds a block reference that exists only in memory to an owning block table record through the
 * caller's transaction, then gives it attribute references built from its definition. Insert opens
 * the owner for write and registers the reference with the transaction before AddAttributes runs,
 * because the attributes are appended to a reference that is already in the database. A CAD
 * exception anywhere on that path is returned as its ErrorStatus rather than thrown.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;

namespace ZWLibrary
{
    // Appends a new BlockReference to its owner (a space or another block definition) in the transaction and gives it
    // the attributes of its definition, with their default texts, placed by the reference's transform.
    public class BlockInserter : IBlockInserter
    {
        private readonly BlockReference _reference;
        private readonly ObjectId _owner;
        private readonly Transaction _tr;

        public BlockInserter(BlockReference br, ObjectId ownerSpaceId, Transaction tr)
        {
            _reference = br;
            _owner = ownerSpaceId;
            _tr = tr;
        }

        public ErrorStatus Insert()
        {
            // A null owner, or a reference not yet pointing at a definition, is refused before
            // anything is opened, so nothing is added.
            if (_owner.IsNull || _reference.BlockTableRecord.IsNull)
                return ErrorStatus.InvalidInput;
            try
            {
                var owner = (BlockTableRecord)_tr.GetObject(_owner, OpenMode.ForWrite);
                owner.AppendEntity(_reference);
                _tr.AddNewlyCreatedDBObject(_reference, true);
                AddAttributes();
                return ErrorStatus.OK;
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception exception)
            {
                return exception.ErrorStatus;
            }
        }

        private void AddAttributes()
        {
            var definition = (BlockTableRecord)_tr.GetObject(_reference.BlockTableRecord, OpenMode.ForRead);
            if (!definition.HasAttributeDefinitions)
                return;
            foreach (ObjectId id in definition)
            {
                // Constant attribute definitions are skipped and get no AttributeReference here.
                if (!(_tr.GetObject(id, OpenMode.ForRead) is AttributeDefinition attributeDefinition) || attributeDefinition.Constant)
                    continue;
                var attribute = new AttributeReference();
                // BlockTransform is read at this moment, so the reference's position, scale and
                // rotation must already be set before Insert for the attributes to land in place.
                attribute.SetAttributeFromBlock(attributeDefinition, _reference.BlockTransform);
                _reference.AttributeCollection.AppendAttribute(attribute);
                _tr.AddNewlyCreatedDBObject(attribute, true);
            }
        }
    }
}
