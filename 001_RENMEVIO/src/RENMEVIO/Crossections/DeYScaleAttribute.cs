/*
 * Scale attribute decorator whose follow-up marks the tagged attribute reference with the
 * Y-attribute builder, built anew on each read around the current attribute.
 */
using System;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Crossections
{
    internal class DeYScaleAttribute : DeScaleAttribute
    {
        public DeYScaleAttribute(IEntityProvider entprovider, string tag, Double scale, Transaction tr) : base(entprovider, tag, scale, tr)
        {
        }

        protected override CrossectionFrameAttributeBuilder builder
            => new CrossectionFrameYAttributeBuilder(new FixedEntityProvider(attribute), this.Tr);
    }
}
