/*
 * Base for drawers that write an elevation label at each point, all on one row whose Y comes from
 * an attribute found by prompt; legend drawing is switched off.
 */
using DTM.Model;
using DTM.Profile;
using DTM.Services;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Profile
{
    public abstract class ElevationDrawer : LabelsDrawer
    {
        public ElevationDrawer(ObjectId ax, BlockTableRecord def, Transaction t, IKilometrageCalculator kmCalculator, IProfileConfig profilecfg, DrawProfileLog log, Library.Config dcfg, string elevationPrompt):
            base( ax, def, t,kmCalculator, profilecfg, 0, log : log , dcfg)
        {
            ElevationPrompt = elevationPrompt;
        }

        protected virtual string ElevationPrompt { get; }

        protected override string Contents(ZwSoft.ZwCAD.Geometry.Point2d px)
        {
            // Divides the drawing Y by YFactor*100: with YFactor 0.1 the divisor is 10, so a point
            // at Y 1234 gives 123.4 before formatting.
            return DoubleToString.ToString(px.Y / (this.config.YFactor * 100));
        }

        double? _labelY = null;
        protected override double LabelY
        {
            get
            {
                // Looked up once and cached; with no matching attribute the row sits at Y 0.
                if (!_labelY.HasValue)
                {
                    AttributeDefinition def = GetAttributeByPrompt(ElevationPrompt);
                    _labelY = def == null ? 0 : def.AlignmentPoint.Y;
                }
                return _labelY.Value;
            }
        }

        public override void drawLegend()
        {
            return;
        }
    }
}
