/*
 * Writes the provider's text straight into an AttributeReference entity, so the empty tag passed
 * to the base is never used; any other entity is left untouched and DecorationComplete is not
 * raised.
 */
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using ZWLibrary;
using DTM.Model;

namespace RENMEVIO.Crossections
{
    internal class DeAnyAttribute : DeAttribute
    {
        public DeAnyAttribute(IEntityProvider entprovider, TextProvider value, Transaction tr) 
                            : base(entprovider, "", value, tr)
        {
        }

        public override void Decorate()
        {
            if (this.eStore.Entity is AttributeReference attReference)
            {
                attReference.TextString = this.Value.Text;
                this.DecorationComplete?.Invoke(this, new EntityEventArgs(attReference, ref Tr));
            }
        }
    }
}
