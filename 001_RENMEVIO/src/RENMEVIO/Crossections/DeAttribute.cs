/*
 * Sets the attribute with the given tag on a block reference to the text provider's current value,
 * then raises DecorationComplete with that block reference and the transaction so a subscriber can
 * chain further decoration.
 */
using System;
using Library.Decorable;
using RENMEVIO.Services;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Crossections
{
    internal class DeAttribute : IDecorable
    {
        protected IEntityProvider eStore;
        protected string Tag;
        protected DTM.Model.TextProvider Value;
        protected Transaction Tr;

        public EventHandler<ZWLibrary.EntityEventArgs> DecorationComplete;

        public DeAttribute(IEntityProvider entprovider, string tag, DTM.Model.TextProvider value, Transaction tr)
        {
            this.eStore = entprovider; this.Tag = tag; this.Value = value; this.Tr = tr;
        }

        public virtual void Decorate()
        {
            // Value.Text is read only here, so subclasses may replace Value before calling this;
            // non-block entities are skipped.
            if (eStore.Entity is BlockReference blockReference)
            {
                blockReference.SetAttribute(this.Tag, Value.Text, Tr);
                DecorationComplete?.Invoke(this, new ZWLibrary.EntityEventArgs(blockReference, ref Tr));
            }
        }
    }
}
