/*
 * Replaces "@KMValue" in an attribute's prompt with the chainage, formatted by KM_Format, of the
 * point where the trace axis crosses the cross-section axis. Decorate finds that point, measures
 * its chainage along the trace axis with ByAxis2DKilometrage and stores it in KM before calling
 * the base, because UpdateValue reads KM during the base pass.
 */
using System;
using RENMEVIO.Services;
using DTM.Services;
using DTM.Model;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Crossections
{
    internal class DeKmAttribute : DeAttributeByPromptTemplate
    {
        private DTM.Model.IAxis TraceAxis;

        private RENMEVIO.Model.RENMEVIO_CrossectionAxis CrossectionAxis { get; }
        
        private Action NoAxisSelected;

        public DeKmAttribute(IEntityProvider drawer, IAxis traceAxis, RENMEVIO_CrossectionAxis crossAxis, Transaction tr) : base(drawer, tr)
        {
            this.TraceAxis = traceAxis;
            this.CrossectionAxis = crossAxis;
        }

        public Point? CrossectionPoint
        {
            get
            {
                if (TraceAxis == null) return null;

                return new CrossectionFinder(TraceAxis, CrossectionAxis).Crossection;
            }
        }

        protected override string UpdateValue(string lastVal)
        {
            Math.Round(KM, MidpointRounding.AwayFromZero);

                return lastVal.Replace(ValueRegex, KM_Format.AsString(KM));
            

        }

        public override void Decorate()
        {
            // Without a trace axis, NoAxisSelected is raised if set and no attribute changes;
            // without a crossing the method also returns early.
            if (TraceAxis == null)
            {
                this.NoAxisSelected?.Invoke();
                return;
            }

            IKilometrageCalculator calculator = new ByAxis2DKilometrage(TraceAxis);
            var crossPoint = CrossectionPoint;
            if (!crossPoint.HasValue) return;

            KM = calculator.GetAt(crossPoint.Value);
            base.Decorate();
        }

        protected override string ValueRegex => "@KMValue";

        private Double KM { get; set; } = 0;
    }
}
