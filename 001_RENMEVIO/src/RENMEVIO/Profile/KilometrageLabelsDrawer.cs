/*
 * Writes a kilometrage label at each axis vertex, on the row of the attribute whose prompt
 * contains "@KMLabel". Draw replaces the base loop: it reads the kilometrage of vertex i from
 * ByAxis2DKilometrage and passes the text straight to draw, so Contents is not consulted. Legend
 * label, preview and base item are all switched off.
 */
using DTM.Profile;
using DTM.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Profile
{
    public class KilometrageLabelsDrawer : LabelsDrawer
    {
        string units;
        double? _labelY = null;

        /// <summary>
        /// Zero decimal digits makes the "F" format in Draw print whole numbers, so 1234.56 becomes
        /// "1235".
        /// </summary>
        protected override NumberFormatInfo format { get; } = new NumberFormatInfo { NumberDecimalSeparator = ".", NumberDecimalDigits = 0 };
        double _baseKm = -1;

        public KilometrageLabelsDrawer(ObjectId ax, BlockTableRecord def, Transaction t, IKilometrageCalculator kmCalculator, DTM.Model.IProfileConfig cfg, DrawProfileLog log, Library.Config dcfg, string u = "[m]") 
         :base(ax, def, t, kmCalculator, cfg, 0,  log: log, dcfg) 
        {
            units = u;
        }
        #region Drawing

        public override void Draw()
        {
            List<Point2d> coords = this.CoordinatesToDraw;
            ByAxis2DKilometrage axKilometrages = new ByAxis2DKilometrage(new RENMEVIO_Axis(Axis, this.tr, OpenMode.ForRead));
            List<DTM.Model.Point> DTMAxisCoordinates = AxisCoordinates;
            // coords and DTMAxisCoordinates both come from AxisCoordinates, so index i names the
            // same vertex in each and in the kilometrage lookup.
            for (int i = 0; i < coords.Count; i++)
            {
                double kmAx = axKilometrages.GetAt(i);
                KmCalculator.GetAt(DTMAxisCoordinates[i]);
                string con = kmAx.ToString("F", format);
                draw(coords[i],con);
            }
            this.drawLegend();
            DrawComplete?.Invoke(this, new EventArgs());
        }

        protected override string Contents(Point2d px)
        {
            return "";
        }

        protected override List<Point2d> CoordinatesToDraw
        {
            get
            {
                List<DTM.Model.Point> coords = this.AxisCoordinates;
                var ret = new List<Point2d>();
                coords.ForEach(u => ret.Add(new Point2d(u.X, u.Y)));
                return ret;
            }
        }

        protected override double LabelY
        {
            get
            {
                if (!_labelY.HasValue)
                {
                    AttributeDefinition def = GetAttributeByPrompt("@KMLabel");
                    // Uses the attribute's Position, whereas elevation rows use AlignmentPoint; a
                    // missing attribute puts labels at Y 0. The value is cached for the drawer's
                    // lifetime.
                    _labelY = def == null ? 0 : def.Position.Y;
                }
                return _labelY.Value;
            }
        }

        public double BaseKilometrage
        {
            get
            {
                // -1 marks the value as not yet read, so a negative base kilometrage from the axis
                // would be read again on every call.
                if (_baseKm < 0)
                {
                    _baseKm = new RENMEVIO_Axis(Axis, this.tr, OpenMode.ForRead).BaseKilometrage;
                }
                return _baseKm;
            }
        }

        #endregion Drawing

        #region Legend

        protected override string LegendContents => "";

        public override void drawLegend()
        {
            return;
        }

        protected override void drawPreview()
        {
            return;
        }

        protected override Entity BaseItem
        {
            get
            {
                return null;
            }
        }

        #endregion Legend
    }
}
