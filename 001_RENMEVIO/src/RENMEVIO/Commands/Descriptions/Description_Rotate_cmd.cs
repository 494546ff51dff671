/*
 * Lets the user set a rotation on a template multileader by dragging, then copies that rotation to
 * other selected multileaders. Initialize picks the template, and its selection event runs
 * AskForRotation. That method rotates a zero-rotation clone of the template text with a jig and
 * writes the result back. The inherited Evaluate then collects the leaders to change, and the base
 * class passes each to Update in its own write transaction, which copies the template's text
 * rotation.
 */
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.ApplicationServices.Core;

namespace RENMEVIO.Commands
{
    public class Description_Rotate_cmd :
        DescriptionsFormat_cmd
    {
        #region Life cycle

        [CommandMethod("DTM:Rotate")]
        public static void Run()
        {
            var cmd = new Description_Rotate_cmd();
            if (!cmd.Initialize()) return;
            cmd.Evaluate();
        }

        private Description_Rotate_cmd()
            : base()
        {
            this.BaseDescriptionSelector =
                new LetUserSelectSingleDescription(
                    texts.get("IDS_Descriptions_Rotate_SelectTemplate_prompt"),
                    texts.get("IDS_Descriptions_Align_InvalidSelection_prompt"));
            this.BaseDescriptionSelector.DescriptionSelected +=
                this.AskForRotation;

            this.DescriptionsToFormatSelector =
                new LetUserSelectManyDescriptions(
                    texts.get("IDS_Descriptions_Align_SelectMLeaders_prompt"),
                    texts.get("IDS_Descriptions_Align_InvalidSelection_prompt"));

            this.DescriptionsToFormatSelector.DescriptionSelected +=
                this.Update;
        }

        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;
            if (!this.BaseDescriptionSelector.Select()) return false;
            return true;
        }

        #endregion

        #region Implementation

        private void AskForRotation(ObjectId id)
        {
            // The template is opened through Format, not through the id argument, so the rotation
            // lands on the base selector's leader.
            using (var tr = Application.DocumentManager.MdiActiveDocument
                .Database.TransactionManager.StartTransaction())
            {
                //source description
                MLeader source = tr.GetObject(this.Format, OpenMode.ForWrite) as MLeader;
                MText text = source.MText;
                using var clone = text.GetTransformedCopy(Matrix3d.Identity) as MText;
                // Starting from zero makes the jig yield an absolute angle rather than one added
                // to the old rotation.
                clone.Rotation = 0;
                JigMover jig = new JigRotator(clone);
                // On cancel the transaction is dropped uncommitted, so the template keeps its
                // previous rotation.
                if (!jig.Evaluate())
                {
                    tr.Dispose();
                    return;
                }
                text.Rotation = clone.Rotation;
                source.MText = text;
                tr.Commit();
            }
        }

        

        protected override void Update(MLeader mleader, Transaction tr)
        {
            // The text is assigned back to the leader, because the rotation was changed on the
            // MText read from it.
            MText mtext = mleader.MText;
            mtext.Rotation = this.source(tr).MText.Rotation;
            mleader.MText = mtext;
        }
        #endregion


    }
}
