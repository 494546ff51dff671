/*
 * Single-curve selector that accepts an object marked by either EdgeBuilder or AxisBuilder, while
 * showing the same prompt text as DTM_EdgeSelector.
 */
using DTM.UI;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.UI
{
    public class DTM_ProfileCurveSelector : DTM_CurveSelector_base
    {
        public override string Prompt { get => texts.get("IDS_Select_Edge_prompt"); }


        protected override bool IsValidSelected(ObjectId selected)
        {
            return (new EdgeBuilder()).IsMarked(selected) || (new AxisBuilder()).IsMarked(selected);
        }
    }
}
