/*
 * Base class for prompts that pick one curve. Ask uses the pick-first object when it passes
 * IsValidSelected, and otherwise asks for an entity limited to Polyline3d. A valid pick is stored
 * in Selected and ValidEntitySelected fires. A cancel sets Selected to ObjectId.Null, and an
 * invalid pick starts Ask again.
 */
using DTM.Model;
using DTM.UI;
using Library;
using System;
using RENMEVIO.Model;
using RENMEVIO.UI;
using ZwSoft.ZwCAD.ApplicationServices;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace RENMEVIO.UI
{
    public abstract class DTM_CurveSelector_base : IDTM_Curve_provider
    {
        public abstract string Prompt { get; }


        public Action ValidEntitySelected;

        protected abstract bool IsValidSelected(ObjectId selected);
        protected static ITextProvider texts = new DTM_Texts();

        protected Document doc => Core.Application.DocumentManager.MdiActiveDocument;

        public ObjectId Selected { get; set; }


        public void Ask()
        {
            ObjectId selected;

            IDTM_Curve_provider p = new DTM_CurvePreSelected();
            // Each read of p.Selected queries the pick-first set again, so the condition and the
            // assignment below each read it separately.
            if (p.Selected.IsValid && IsValidSelected(p.Selected))
            {
                selected = p.Selected;
            }
            else
            {
                PromptEntityResult per = doc.Editor.GetEntity(curveSelectionOptions);

                if (per.Status != PromptStatus.OK)
                {
                    Selected = ObjectId.Null;
                    return;
                }
                selected = per.ObjectId;
            }

            // This check also runs on the pick-first path. An invalid prompt pick recurses into
            // Ask, which repeats until a valid object is picked or the prompt returns a non-OK
            // status.
            if (IsValidSelected(selected))
            {
                Selected = selected;

                ValidEntitySelected?.Invoke();
            }
            else
                Ask();
        }

        private PromptEntityOptions curveSelectionOptions
        {
            get { var peo = new PromptEntityOptions(Prompt);

                peo.SetRejectMessage(texts.get("IDS_CurveSelector_RejectedMessage"));
                // The true argument requires an exact class match, so types derived from
                // Polyline3d are rejected with the message above.
                peo.AddAllowedClass(typeof(ZwSoft.ZwCAD.DatabaseServices.Polyline3d), true);

                return peo; } 
        }
    }
}
