/*
 * Stacks selected multileader texts in a column beside a base multileader that the user picks
 * first. Initialize asks for the base. The inherited Evaluate then runs the multi-selection, and
 * the base class opens each picked leader for write and passes it to Update. Update turns the
 * leader's text to the base text's rotation. It then moves the leader's last vertex away from the
 * base's last vertex, perpendicular to the text, by a running distance kept in summL across calls.
 */
using System;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;
using RENMEVIO.Services;

namespace RENMEVIO.Commands
{
    public class Description_Align_cmd :
        DescriptionsFormat_cmd
    {
        #region Life cycle

        [CommandMethod("DTM:Descriptions_Align")]
        public static void Run()
        {
            var cmd = new Description_Align_cmd();
            if (!cmd.Initialize()) return;
            cmd.Evaluate();
        }

        private Description_Align_cmd()
            : base()
        {
            // The base is chosen in Initialize, before the leaders to align are selected.
            this.BaseDescriptionSelector =
                new LetUserSelectSingleDescription(
                    texts.get("IDS_Descriptions_Align_SelectBase_prompt"),
                    texts.get("IDS_Descriptions_Align_InvalidSelection_prompt"));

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

        /// <summary>
        /// Running offset from the base vertex. It is zero until the first Update seeds it with
        /// CalH of the base text, then grows by two CalH values per MText leader, one before and
        /// one after placing it. Example: a base CalH of 1.2 and two leaders of CalH 0.6 give
        /// offsets 1.8 and 3.0.
        /// </summary>
        private double summL { get; set; }

        private double lastH { get; set; }

        protected override void Update(MLeader mleader, Transaction tr)
        {
            //source description
            MLeader source = this.source(tr);

            Point3d lastVertex = source.GetLastVertex(0);
            MText format = source.MText;

            if (this.summL < 1e-3)
                this.summL = this.CalH(format);

            if (mleader.ContentType == ContentType.MTextContent)
            {
                var mtext = mleader.MText;
                this.summL += this.CalH(mtext);
                double l = this.summL;
                mtext.Rotation = format.Rotation;
                mleader.MText = mtext;
                mleader.RecordGraphicsModified(true);

                // Rotation minus 90 degrees points perpendicular to the text baseline, so leaders
                // stack across the text direction rather than along it.
                double angle = format.Rotation - Math.PI/2.0;

                Vector3d delta = Vector3d.XAxis
                    .RotateBy(angle, Vector3d.ZAxis) * l;
                mleader.SetLastVertex(0, lastVertex + delta);

                this.summL += this.CalH(mtext);
            }
        }

        /// <summary>
        /// Measures the text as if it were unrotated. A clone is turned back by its own rotation
        /// about its location, so the angle does not inflate the extents height, and that height is
        /// scaled by 0.6.
        /// </summary>
        private double CalH(MText formatText)
        {
            double a = formatText.Rotation;
            using var text = formatText.Clone() as MText;
            text.TransformBy(
                Matrix3d.Rotation(
                    -a,
                    Vector3d.ZAxis,
                    text.Location));
            return text.GeomExtents.Height() * 0.6;
        }
        #endregion

        
    }
}
