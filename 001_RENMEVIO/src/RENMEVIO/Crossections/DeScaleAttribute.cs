/*
 * Writes a scale ratio into a tagged block attribute and then marks that attribute through a
 * subclass-supplied builder, hooked to DecorationComplete in the constructor.
 */
using System;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using DTM.Model;
using ZWLibrary;

namespace RENMEVIO.Crossections
{
    public class ScaleToText : TextProvider
    {
        private Double scale;

        public ScaleToText(Double s)
        {
            this.scale = s;
        }

        public string Text
        {
            // The ratio is 1 over scale truncated to an int: 0.25 gives "1:4", and 0.3 gives 3.33
            // and so "1:3".
            get => "1:" + (int)(1 / this.scale); set { }
        }
    }
    
    internal abstract class DeScaleAttribute : DeAttribute
    {

        public DeScaleAttribute(IEntityProvider entprovider, string tag, Double scale, Transaction tr) 
                            : base(entprovider, tag, new ScaleToText(scale), tr)
        {
            this.DecorationComplete += Mark;
        }

        private void Mark(object sender, ZWLibrary.EntityEventArgs e)
        {
            builder.Decorate();
        }

        protected abstract CrossectionFrameAttributeBuilder builder { get; }

        /// <summary>
        /// Looked up again by Tag on each read.
        /// </summary>
        protected virtual AttributeReference attribute
            => BlockReferenceExtender.GetAttribute(this.eStore.Entity as BlockReference, this.Tag, this.Tr);
    }
}
