/*
 * Scale attribute decorator whose follow-up marks the tagged attribute reference with the
 * X-attribute builder, built anew on each read around the current attribute.
 */
using System;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Crossections
{
    internal class DeXScaleAttribute : DeScaleAttribute
    {
        public DeXScaleAttribute(IEntityProvider entprovider, string tag, Double scale, Transaction tr) : base(entprovider, tag, scale, tr)
        {
        }

        protected override CrossectionFrameAttributeBuilder builder
            => new CrossectionFrameXAttributeBuilder(new FixedEntityProvider(attribute), this.Tr);
    }
}
