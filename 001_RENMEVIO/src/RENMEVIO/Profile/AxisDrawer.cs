/*
 * Draws a profile axis as one polyline inside a block definition and can style it from an optional
 * template entity. Draw turns the unified axis points into a polyline and raises ItemDrawn, whose
 * first handler copies the template's line properties onto it, then raises DrawComplete.
 * Subclasses subscribe to ItemDrawn after this constructor, so styling runs before their handlers.
 */
using DTM.Model;
using DTM.Profile;
using DTM.Services;
using System.Collections.Generic;
using RENMEVIO.Model;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Profile
{
    public class AxisDrawer : AxisBasedItem_Drawer_base
    {
        Polyline DrawnAxis;

        public AxisDrawer(ObjectId ax, BlockTableRecord def, Transaction t, IKilometrageCalculator kmCalculator, DTM.Model.IProfileConfig cfg, double baseLevel, DrawProfileLog log) :
            base(ax, def, t, cfg, baseLevel, log)
        {
            this.Axis = ax;
            ItemDrawn += CloneFormat;
            KmCalculator = kmCalculator;
        }

        void CloneFormat(object sender, ZWLibrary.EntityEventArgs e)
        {
            // With no template set, the entity keeps its own defaults.
            if (Format == null) return;

            e.entity.Color = Format.Color;
            e.entity.Layer = Format.Layer;
            e.entity.Linetype = Format.Linetype;
            e.entity.LinetypeScale = Format.LinetypeScale;
            e.entity.LineWeight = Format.LineWeight;
        }

        public Entity Format { get; set; }

        protected override IKilometrageCalculator KmCalculator { get; }
        #region Drawing

        public override void Draw()
        {
            // DrawnAxis is passed by reference, and that same field is what the ItemDrawn handlers
            // then receive, with a null sender.
            ZWDrawer.AddPolyline(Coordinates, this.tr, ref DrawnAxis, this.Definition);
            ItemDrawn?.Invoke(null, new ZWLibrary.EntityEventArgs(DrawnAxis, ref this.tr));
            DrawComplete?.Invoke(this, new System.EventArgs());
        }

        private List<Point3d> Coordinates
        {
            get
            {
                List<Point3d> coords = new List<Point3d>();
               
                UnifiedAxisCoordinates.ForEach(pt => coords.Add(pt.ToZWPoint3d()));      //wszystkie punkty osi

                return coords;
            }
        }


        #endregion Drawing

        public override Extents3d? BBox
        {
            get
            {
                return null;
            }
        }
    }
}
