/*
 * Supplies a curve id fixed at construction, for callers that need an IDTM_Curve_provider without
 * prompting.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.UI
{
    public class DTM_FixedCurveProvider : IDTM_Curve_provider
    {
        public DTM_FixedCurveProvider(ObjectId selected)
        {
            this.Selected = selected;
        }

        public ObjectId Selected { get; set; }
    }
}
