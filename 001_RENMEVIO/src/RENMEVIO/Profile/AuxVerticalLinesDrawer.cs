/*
 * For each scaled and base-shifted axis coordinate of a profile, draws a vertical two-vertex
 * polyline from that point down to Y = 0. It raises ItemDrawn for each line, so Mark tags it as a
 * cross-section line and SetFormat applies the configured style. StretchDown later moves the lower
 * end of every item to another level.
 */
using System;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

using Library;
using ZWLibrary;
using ZWLibrary.Decorators;

using DTM.Model;
using DTM.Services;
using DTM.Profile;

using RENMEVIO.Model;
using RENMEVIO.Services;
using RENMEVIO.Services.Decorators;

namespace RENMEVIO.Profile
{
    public class AuxVerticalLinesDrawer : AxisDrawer
    {
        public AuxVerticalLinesDrawer(ObjectId ax, BlockTableRecord def, Transaction t, IKilometrageCalculator kmCalculator, IProfileConfig cfg, 
            double baseLevel,
            DrawProfileLog log)
            : base(ax, def, t, kmCalculator, cfg, baseLevel, log)
        {
            ItemDrawn += Mark;
            ItemDrawn += SetFormat;
        }

        void SetFormat(object sender, EntityEventArgs e)
        {
            // Without a Format the line keeps the properties it was created with.
            if (Format == null) return;

            e.entity.Color = Format.Color;
            e.entity.Layer = Format.Layer;
            e.entity.Linetype = Format.Linetype;
            e.entity.LinetypeScale = Format.LinetypeScale;
            e.entity.LineWeight = Format.LineWeight;
        }

        public override void Draw()
        {
            UnifiedAxisCoordinates.ForEach(
                (px) =>
                {
                    draw(new Point2d(px.X, px.Y));
                });

            DrawComplete?.Invoke(this, new EventArgs());
        }

        void draw(Point2d px)
        {
            Polyline line;
            // For px (12.5, 3.2) the line runs from (12.5, 3.2) to (12.5, 0).
            Point2d base_line = new Point2d(px.X, 0);
            ZWDrawer.AddPolyline(new Point2d(px.X, px.Y), base_line, tr, out line, Definition);

            ItemDrawn?.Invoke(null, new EntityEventArgs(line, ref tr));
        }

        internal void StretchDown(object sender, double e)
        {
            foreach (var item in Items)
            {
                Polyline obj = tr.GetObject(item, OpenMode.ForWrite) as Polyline;
                // Vertex 1 is the lower end; its X is kept and only Y is replaced by e.
                obj.SetPointAt(1, new Point2d(obj.EndPoint.As2D().X, e));
            }
        }

        void Mark(object sender, EntityEventArgs e)
        {
            new CrossectionVerticalLineBuilder().Mark(e.entity, e.tr);
        }
    }
}
