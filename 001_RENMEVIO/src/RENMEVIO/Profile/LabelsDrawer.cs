/*
 * Base for drawers that place one MText label per point in a block definition, plus an optional
 * legend made of a text and a short sample line. Subclasses supply the points, the label text, the
 * row Y and the legend text; Draw labels every point, then draws the legend, then raises
 * DrawComplete. Each label raises LabelDrawn, which marks it for scaling, and then ItemDrawn,
 * while legend entities raise only ItemDrawn. The legend pieces are kept in LegendLabel and
 * LegendPreview so they can be moved together and measured for layout.
 */
using DTM.Model;
using DTM.Profile;
using DTM.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZWLibrary;
using ZWLibrary.Decorators;
using Library;


namespace RENMEVIO.Profile
{
    public abstract class LabelsDrawer : AxisBasedItem_Drawer_base, ILegendDrawer, ILegend_item_base, ILabelsDrawer
    {
        protected Library.Config drawercfg;
        /// <summary>
        /// Raised only for point labels, and before ItemDrawn.
        /// </summary>
        protected EventHandler<ZWLibrary.EntityEventArgs> LabelDrawn;

        public LabelsDrawer(ObjectId ax, BlockTableRecord def, Transaction t, IKilometrageCalculator kmCalculator, IProfileConfig cfg, double baseLevel, DrawProfileLog log, Library.Config dcfg) :
            base(ax, def, t, cfg, baseLevel, log) 
        {
            drawercfg = dcfg;
            LabelDrawn += MarkToScalling;
            KmCalculator = kmCalculator;
        }

        protected override IKilometrageCalculator KmCalculator { get; }

        /// <summary>
        /// Two decimal places by default; subclasses may override it, as the kilometrage drawer
        /// does with zero.
        /// </summary>
        protected virtual NumberFormatInfo format { get; } = new NumberFormatInfo { NumberDecimalSeparator = ".", NumberDecimalDigits = 2 };

        protected abstract List<Point2d> CoordinatesToDraw { get; }
        internal MText Format { get; set; }

        public List<MText> Labels
        {
            get
            {
                List<MText> mtexts = new List<MText>();
                // Reopens every id in Items and keeps only MText, so polylines and other entities
                // are left out; a new list is built on each read.
                foreach (ObjectId itemId in this.Items)
                {
                    Entity item = tr.GetObject(itemId, OpenMode.ForRead) as Entity;
                    if (item is MText)
                        mtexts.Add(item as MText);
                }
                return mtexts;
            }
        }
        public override Extents3d? BBox
        {
            get
            {
                return MTextsRealExtentsCalculator.GetRealExtents3d(this.Labels);
            }
        }

        public override void Draw()
        {
            CoordinatesToDraw.ForEach(px => draw(px));
            drawLegend();
            DrawComplete?.Invoke(this, new EventArgs());
        }


        protected abstract string Contents(Point2d px);
        protected virtual double LabelY { get { return 0; } }

        protected void draw(Point2d px)
        {
            this.draw(px, this.Contents(px));
        }

        protected void draw(Point2d px, string contents)
        {
            MText mtex = new MText();
            mtex.Contents = contents;
            // Only X comes from the point; Y is always LabelY, so all labels of one drawer share a
            // row whatever the point's Y.
            mtex.Location = new Point3d(px.X, LabelY, 0);
            // Without a Format template the MText keeps its defaults for height, style and
            // background.
            if (Format != null)
            {
                mtex.TextHeight = Format.TextHeight;
                mtex.Rotation = Format.Rotation;
                mtex.Attachment = Format.Attachment;
                mtex.TextStyleId = Format.TextStyleId;
                PropertiesClone.Format(mtex, this.Format);
                mtex.BackgroundFillColor = Format.BackgroundFillColor;
                mtex.BackgroundFill = Format.BackgroundFill;
                mtex.BackgroundTransparency = Format.BackgroundTransparency;
                mtex.UseBackgroundColor = Format.UseBackgroundColor;
            }
            ZWDrawer.Add(mtex, this.tr, this.Definition);
            // LabelDrawn runs before ItemDrawn, so the label already carries its scaling mark when
            // other handlers see it.
            LabelDrawn?.Invoke(null, new ZWLibrary.EntityEventArgs(mtex, ref this.tr));
            ItemDrawn?.Invoke(null, new ZWLibrary.EntityEventArgs(mtex, ref this.tr));
        }

        public AttributeDefinition GetAttributeByPrompt(string prompt)
        {
            foreach (ObjectId attributeId in BlockTableRecordExtender.GetAttributes(Definition, tr))
            {
                AttributeDefinition attdef = tr.GetObject(attributeId, OpenMode.ForRead) as AttributeDefinition;
                // Matching is a case-insensitive substring test and the first match in the block's
                // attribute order wins, so "@Axis" also matches "@AxisLeft"; null means nothing
                // matched.
                if (attdef.Prompt.ToUpper().Contains(prompt.ToUpper()))
                {
                    return attdef;
                }
            }
            return null;
        }

        #region Legend

        public virtual void drawLegend()
        {
            drawLegendLabel();
            drawPreview();
        }
        protected abstract string LegendContents { get; }

        protected virtual void drawLegendLabel()
        {
            // An empty or null LegendContents skips the label, and drawPreview tests the same
            // text, so both parts are off together.
            if (string.IsNullOrEmpty(this.LegendContents)) return;
            // Placed at the origin with middle-left attachment; TransformLegend moves it into
            // place later.
            MText legcontents = new MText()
            {
                Contents = this.LegendContents,
                Location = Point3d.Origin,
                Attachment = AttachmentPoint.MiddleLeft
            };
            ZWDrawer.Add(legcontents, this.tr, this.Definition);
            this.LegendLabel = legcontents;
            ItemDrawn?.Invoke(null, new ZWLibrary.EntityEventArgs(legcontents, ref this.tr));
        }

        public Entity LegendLabel { get; set; }
        public Entity LegendPreview { get; set; }

        protected virtual void drawPreview()
        {
            if (string.IsNullOrEmpty(LegendContents)) return;
            // A 2-unit horizontal sample from (0,0) to (2,0), given the look of BaseItem when
            // there is one.
            Polyline preview = new Polyline();
            preview.AddVertexAt(0, Point2d.Origin, 0, 0, 0);
            preview.AddVertexAt(1, new Point2d(2,0), 0,0,0);
            if (BaseItem != null)
            {
                preview.Format(BaseItem);
            }

            ZWDrawer.Add(preview, this.tr, this.Definition);
            this.LegendPreview = preview;
            ItemDrawn?.Invoke(null, new ZWLibrary.EntityEventArgs(preview, ref this.tr));
        }
        protected abstract Entity BaseItem { get; }

        public void TransformLegend(Matrix3d matrix)
        {
            // Moves label and preview together; whichever is null is left out by LegendItems.
            LegendItems.ForEach(l => l.TransformBy(matrix));
        }

        public void TransformPreview(Matrix3d matrix)
        {
            if (LegendPreview == null) return;
            LegendPreview.TransformBy(matrix);
        }

        public void TransformLabel(Matrix3d matrix)
        {
            if (LegendLabel == null) return;
            LegendLabel.TransformBy(matrix);
        }

        public List<Entity> LegendItems
        {
            get
            {
                List<Entity> entities = new List<Entity>();
                if (LegendLabel != null) entities.Add(LegendLabel);
                if (LegendPreview != null) entities.Add(LegendPreview);
                return entities;
            }
        }

        public Extents3d? LegendBBox
        {
            get
            {
                Extents3d? boxPreview = PreviewBBox;
                Extents3d? boxLabel = LabelBBox;

                // With both legend parts absent the result is null rather than an empty box.
                if (!boxPreview.HasValue && !boxLabel.HasValue) return null;
                Extents3d r;
                if (boxPreview.HasValue)
                {
                    r = boxPreview.Value;
                    if (boxLabel.HasValue) r.AddExtents(boxLabel.Value);
                }
                else
                {
                    r = boxLabel.Value;
                }

                // Makes sure the point (10,0,0) is covered: a box from -2 to 4 has width 6, so it
                // grows to -2..10.
                if (r.Width() < MinXLength)
                    r.AddPoint(new Point3d(MinXLength, 0, 0));

                return r;
            }
        }
        public Extents3d? PreviewBBox
        {
            get
            {
                if (LegendPreview == null) return null;
                Extents3d over = LegendPreview.GeomExtents;
                // Pads 2 units on each side in X: a preview from 0 to 2 gives -2 to 4.
                over.AddPoint(over.MaxPoint + (Vector3d.XAxis * 2 ));
                over.AddPoint(over.MinPoint - (Vector3d.XAxis * 2));

                return over;
            }
        }
        public Extents3d? LabelBBox
        {
            get
            {
                if (LegendLabel == null) return null;

                // Measured with MTextsRealExtentsCalculator; when that yields nothing the label
                // has no box.
                Extents3d? ext = MTextsRealExtentsCalculator.GetRealExtents3d(new List<MText>() { LegendLabel as MText });
                if(!ext.HasValue) return null;
                Extents3d over = ext.Value;


                over.AddPoint(over.MaxPoint + (Vector3d.XAxis * 2));
                over.AddPoint(over.MinPoint - (Vector3d.XAxis * 2));

                return over;
            }
        }

        private double MinXLength { get { return 10; } }

        #endregion Legend

        #region Reactors

        /// <summary>
        /// Subscribed to LabelDrawn in the constructor, so only labels from draw, not legend
        /// entities, get the CrossectionLabelBuilder mark.
        /// </summary>
        private void MarkToScalling(object sender, ZWLibrary.EntityEventArgs e)
        {
            new RENMEVIO.Services.CrossectionLabelBuilder().Mark(e.entity, e.tr);
        }

        #endregion Reactors
    }
}
