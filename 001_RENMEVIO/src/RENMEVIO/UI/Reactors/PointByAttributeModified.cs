/*
 * Watches one named attribute on point blocks and reports changes to its text. When an attribute
 * reference whose tag matches ATTRIBUTE_TAG (ignoring case) is opened for modify, its current text
 * is stored. When it is then modified, its id is queued for the idle pass of PointModified. In
 * that pass, each queued attribute's current text is compared with the stored one, and
 * AttributeValueModified fires only if they differ.
 */
using System;
using RENMEVIO.Model;
using RENMEVIO.ImportPoints;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices.Core;

namespace RENMEVIO.UI.Reactors
{
    abstract class PointByAttributeModified : PointModified
    {
        public Action<AttributeChangedEventArgs> AttributeValueModified;

        protected abstract string ATTRIBUTE_TAG { get; }
 
        protected override void Db_ObjectOpenedForModify(object sender, ObjectEventArgs e)
        {
            if (e.DBObject is AttributeReference attr && attr.Tag.Equals(ATTRIBUTE_TAG, StringComparison.OrdinalIgnoreCase))
            {
                // Only the first opening in a cycle records a value. Several edits before idle are
                // therefore compared against the text from before the first edit; the map is
                // cleared when the cycle completes.
                if (!oldValues.ContainsKey(attr.ObjectId))
                {
                    oldValues[attr.ObjectId] = attr.TextString;
                }
            }
        }

        protected override void Db_ObjectModified(object sender, ObjectEventArgs e)
        {
            if (e.DBObject is AttributeReference attr && attr.Tag.Equals(ATTRIBUTE_TAG, StringComparison.OrdinalIgnoreCase))
            {
                AddToModified(attr.ObjectId);
            }
        }

        protected override void WasModified(Entity ent, Transaction tr)
        {
            if (ent is AttributeReference attr)
            {
                string newValue = attr.TextString;
                // An attribute with no stored old value raises nothing.
                if (oldValues.ContainsKey(attr.ObjectId))
                {
                    string oldValue = oldValues[attr.ObjectId];
                    if (oldValue != newValue)
                    {
                        // BlockId is the attribute's owner, the block reference that carries it.
                        AttributeValueModified?.Invoke(new AttributeChangedEventArgs(attr.OwnerId, oldValue, newValue, tr));
                    }
                }
            }
        }

    }
    public class AttributeChangedEventArgs : EventArgs
    {

        public ObjectId BlockId { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public Transaction Transaction { get; set; }

        public AttributeChangedEventArgs(ObjectId block, string oldValue, string newValue, Transaction tr)
        {
            BlockId = block;
            NewValue = newValue;
            OldValue = oldValue;
            Transaction = tr;
        }
        public AttributeChangedEventArgs(AttributeChangedEventArgs args)
        {
            BlockId = args.BlockId;
            NewValue = args.NewValue;
            OldValue = args.OldValue;
            Transaction = args.Transaction;
        }

    }
}
