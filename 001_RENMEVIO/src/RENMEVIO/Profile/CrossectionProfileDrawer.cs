/*
 * An axis drawer whose polyline is also marked as a cross-section profile line by
 * CrossectionProfileLineBuilder. Its marking handler is added after the base constructor's styling
 * handler, so Format is applied to the polyline before it is marked.
 */
using DTM.Profile;
using DTM.Services;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZWLibrary;

namespace RENMEVIO.Profile
{
    public class CrossectionProfileDrawer : AxisDrawer, ICrossection_Profile
    {
        public CrossectionProfileDrawer(ObjectId ax, BlockTableRecord def, Transaction t, IKilometrageCalculator kmCalculator, DTM.Model.IProfileConfig cfg, double baseLevel, DrawProfileLog log) :
            base(ax, def, t, kmCalculator, cfg, baseLevel, log)
        {
            ItemDrawn += MarkCrossectionProfile;
        }

        private void MarkCrossectionProfile(object sender, ZWLibrary.EntityEventArgs e)
        {
            new RENMEVIO.Services.CrossectionProfileLineBuilder().Mark(e.entity, e.tr);
        }
    }
}
