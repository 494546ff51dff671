/*
 * Cross-section variant of the profile dialog. It is always continuable and hides the new-profile
 * and item-selection buttons on load. It adds no profile items from template attributes, and it
 * refreshes continuability once a non-empty template path is chosen.
 */
using System;
using Library;

namespace RENMEVIO.UI
{
    public class ZW_Crossection_dlg : ZW_Profile_dlg
    {
        public override bool CanBeContinued { get; } = true;
        public ZW_Crossection_dlg(DTM.Services.Profile.Profile_dlg_mem mem, ITextProvider txts) : base(mem, txts, txts.get("IDS_Crossection_dlg_Attributes_Label"))
        {
            base.TemplatePathSelected += EnableContinue;
        }

        protected override void AddProfileItem(ref DTM.Model.IProfileItems drawItems, string tag)
        {
            //do nothing
        }

        void EnableContinue(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            RefreshContinuability();
        }

        protected override void Profile_dlg_Load(object sender, EventArgs e)
        {
            base.Profile_dlg_Load(sender, e);
            this.newProfil_btn.Visible = false;
            this.SelectProfileItems_btn.Visible = false;
        }

    }
}
