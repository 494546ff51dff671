/*
 * Writes a distance label for each point of the crossection axis into the template block. Draw
 * pairs every drawing coordinate with the axis vertex of the same index, asks the kilometrage
 * calculator for that vertex and writes the value in fixed-point form. It then draws the legend
 * and raises DrawComplete. The per-point contents, legend text and base item are overridden to be
 * empty or null, so the text comes only from Draw.
 */
using RENMEVIO.Model;
using RENMEVIO.Profile;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwLib = ZWLibrary;
using IKilometrageCalculator = DTM.Services.IKilometrageCalculator;
using IProfileConfig = DTM.Model.IProfileConfig;
using DTM.Profile;
using DTM.Services;
using DTM.Model;
using RENMEVIO.Services;

namespace RENMEVIO.Crossections
{
    public class DistanceLabelsDrawer : LabelsDrawer
    {
        private string units;
        public DistanceLabelsDrawer(ObjectId ax, BlockTableRecord def, Transaction t, IKilometrageCalculator kmCalculator, DTM.Model.IProfileConfig cfg, DrawProfileLog log, Library.Config dcfg, string u = "[m]") :
            base(ax, def, t, kmCalculator, cfg, 0, log, dcfg)
        {
            this.units = u;
        }

        public override void Draw()
        {
            var coordinates = CoordinatesToDraw;
            // The axis must have at least as many vertices as there are coordinates; otherwise
            // axp[i] throws.
            var axp = new RENMEVIO_Axis(Axis, tr).Points;
            for (int i = 0; i < coordinates.Count; i++)
            {
                var km = KmCalculator.GetAt(axp[i]);
                // Fixed-point notation, formatted with the inherited format provider.
                var s = km.ToString("F", format);
                draw(coordinates[i], s);
            }
            drawLegend();
            // Subscribers are notified only after all labels and the legend are drawn.
            DrawComplete?.Invoke(this, new System.EventArgs());
        }
        protected override string Contents(Point2d px)
        {
            return "";
        }
        double? _labelY;
        protected override double LabelY
        {
            get
            {
                // The Y is looked up once and cached; a template without an attribute prompted
                // @KMLabel puts the labels at Y = 0.
                if (!_labelY.HasValue)
                {
                    var a = GetAttributeByPrompt("@KMLabel");
                    _labelY = a == null ? 0 : a.Position.Y;
                }
                return _labelY.Value;
            }
        }
        
        protected override string LegendContents
        {
            get
            {
                return "";
            }
        }

        protected override Entity BaseItem
        {
            get
            {
                return null;
            }
        }

        protected override System.Collections.Generic.List<Point2d> CoordinatesToDraw
        {
            get
            {
                // Returns a fresh list holding the X and Y of each axis coordinate, so changes
                // made by callers do not reach AxisCoordinates.
                var l = AxisCoordinates;
                System.Collections.Generic.List<Point2d> result = new System.Collections.Generic.List<Point2d>();
                l.ForEach(u => result.Add(new Point2d(u.X, u.Y)));
                return result;
            }
        }
    }
}
