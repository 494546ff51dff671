/*
 * Replaces every "@BaseLevel" in an attribute's prompt with the base level formatted by
 * DoubleToString.ToString; for example, prompt "Level @BaseLevel" becomes "Level " followed by the
 * formatted value, and other text is kept.
 */
using System;
using RENMEVIO.Services;
using DTM.Services;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Crossections
{
    internal class DeBaseLevelAttribute : DeAttributeByPromptTemplate
    {
        private double BaseLevel { get; }

        internal DeBaseLevelAttribute(IEntityProvider drawer, double baseLevel,  Transaction tr) : base(drawer, tr)
        {
            this.BaseLevel = baseLevel;
        }

        protected override string UpdateValue(string lastVal)
        {
            return lastVal.Replace(ValueRegex,
                   DTM.Services.DoubleToString.ToString(BaseLevel));
        }

        protected override string ValueRegex => "@BaseLevel";
    }
}
