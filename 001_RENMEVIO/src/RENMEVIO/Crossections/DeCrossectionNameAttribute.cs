/*
 * Replaces "@CrossectionDescription" in an attribute's prompt with the text of the description
 * nearest to where the trace axis crosses the cross-section axis. The crossing comes from
 * CrossectionFinder and the nearest description from ClosestDescriptionFinder.
 */
using System;
using DTM.Services;
using RENMEVIO.Services;
using RENMEVIO.Model;
using DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Crossections
{
    internal class DeCrossectionNameAttribute : DeAttributeByPromptTemplate
    {

        private RENMEVIO_CrossectionAxis CrossectionAxis { get; set; }
        private IAxis TraceAxis { get; set; }
        private IDescriptionsProvider Descriptions { get; set; }

        internal DeCrossectionNameAttribute(IEntityProvider drawer, IAxis traceAxis, RENMEVIO_CrossectionAxis crossectionAxis, IDescriptionsProvider descriptions, Transaction tr)
                                            : base(drawer, tr)
        {
            this.CrossectionAxis = crossectionAxis;
            this.TraceAxis = traceAxis;
            this.Descriptions = descriptions;
        }

        protected override string UpdateValue(string lastVal)
        {
            // Each missing step (no trace axis, no crossing, no description) returns an empty
            // string, which blanks the whole attribute rather than only the placeholder.
            if (TraceAxis == null) return "";

            var crossPoint = new CrossectionFinder(TraceAxis, CrossectionAxis).Crossection;
            if (!crossPoint.HasValue) return "";

            var descr = new RENMEVIO.Services.ClosestDescriptionFinder(Descriptions, crossPoint.Value).Find();
            if (descr == null) return "";

            return lastVal.Replace(ValueRegex, descr.Text);
        }

        protected override string ValueRegex => "@CrossectionDescription";
    }
}
