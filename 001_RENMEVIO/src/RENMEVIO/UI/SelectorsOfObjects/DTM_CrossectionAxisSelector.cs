/*
 * Single-curve selector that accepts only objects CrossSectionAxisBuilder reports as marked and
 * prompts with the cross-section axis text. Everything else comes from DTM_CurveSelector_base.
 */
using DTM.UI;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.UI
{
    public class DTM_CrossectionAxisSelector : DTM_CurveSelector_base
    {
        public override string Prompt { get => texts.get("IDS_Select_CrossectionAxis_prompt"); }


        protected override bool IsValidSelected(ObjectId selected)
        {
            return (new CrossSectionAxisBuilder()).IsMarked(selected);
        }
    }
}
