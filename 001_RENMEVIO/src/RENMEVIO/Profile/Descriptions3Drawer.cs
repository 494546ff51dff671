/*
 * Draws profile labels from a description provider rather than from an axis, so the base gets a
 * null axis and a zero base level. Each description becomes an MText placed at its kilometrage and
 * height, scaled into profile units and offset by the format location. It first copies the
 * properties of its source entity, then takes the Format overrides, and is added to Labels and
 * reported through ItemDrawn. The legend is drawn after all descriptions, and then DrawComplete is
 * raised.
 */
using System;
using System.Collections.Generic;

using ZwSoft.ZwCAD.Runtime;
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
using RENMEVIO.Services.Coordinates_Calculators;

namespace RENMEVIO.Profile
{
    public class Descriptions3Drawer : LabelsDrawer
    {
        IDescriptionsProvider descriptions;

        protected IAxis axis;

        public Descriptions3Drawer(IDescriptionsProvider descriptions, IKilometrageCalculator kmCalculator, BlockTableRecord def, Transaction t, IProfileConfig cfg, 
            DrawProfileLog log, Config dcfg = null) 
            : base(ObjectId.Null, def, t, kmCalculator, cfg, 0, log, dcfg)
        {
            this.descriptions = descriptions; 
        }

        public override void Draw()
        {
            // A missing provider ends drawing before the legend and without raising DrawComplete.
            if (descriptions == null) return;

            descriptions.Descriptions.ForEach(
            (desc) =>
            {
                draw(desc as RENMEVIO_Description);
            });

            drawLegend();

            DrawComplete?.Invoke(this, new EventArgs());
        }

        void draw(RENMEVIO_Description desc)
        {
            Point3d point = Unify(desc.Position);
            MText pic = new MText();
            pic.Contents = desc.Content;
            pic.Location = point;
            // Cloning first lets the Format values below take precedence over the source entity's
            // properties.
            PropertiesClone.Format(pic, desc.entity);
            if (Format != null)
            {
                pic.Rotation = Format.Rotation;
                pic.TextHeight = Format.TextHeight;
                pic.BackgroundFillColor = Format.BackgroundFillColor;
                pic.BackgroundFill = Format.BackgroundFill;
                pic.BackgroundTransparency = Format.BackgroundTransparency;
                pic.UseBackgroundColor = Format.UseBackgroundColor;
                pic.Attachment = Format.Attachment;
                pic.Direction = Format.Direction;
                pic.FlowDirection = Format.FlowDirection;
            }
            ZWDrawer.Add(pic, tr, Definition);

            Labels.Add(pic);

            ItemDrawn?.Invoke(null, new EntityEventArgs(pic, ref tr));
        }

        Point3d Unify(Point position)
        {
            // X becomes the distance along the axis and Y the description's own height H.
            double km = KmCalculator.GetAt( position );
            double h = position.H;

            Point section = new Point(km, h, 0, "");
            Point scaledSection = new CoordinatesScaler(config.XFactor * 100, config.YFactor * 100).Calculate(section);
            Point flatScaledSection = new CoordinatesFlat(FormatOffset).Calculate(scaledSection);

            return new Point3d(flatScaledSection.X, flatScaledSection.Y, flatScaledSection.H);
        }

        /// <summary>
        /// The Y of the format location, or 0 when no Format is set, is the offset handed to
        /// CoordinatesFlat.
        /// </summary>
        double FormatOffset => Format != null ? Format.Location.Y : 0;

        /// <summary>
        /// These overrides return empty text, no coordinates and no base item; the labels come from
        /// draw instead.
        /// </summary>
        protected override string Contents(Point2d px) => "";

        protected override List<Point2d> CoordinatesToDraw => new List<Point2d>();

        protected override Entity BaseItem => null;

        protected override string LegendContents => "";
    }
}
