/*
 * Stretches an existing polyline horizontally to a fixed X and uses that same polyline as its
 * legend item. Draw moves vertex 1 and raises ItemDrawn, whose handler marks the line through
 * CrossectionHorizontalLineBuilder. TransformLegend moves only vertex 0, so after both calls the
 * line runs from the transformed start to X = MaxPx.
 */
using DTM.Model;
using DTM.Profile;
using DTM.Services;
using System.Collections.Generic;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZWLibrary;

namespace RENMEVIO.Profile
{
    public class HorizontalLineStretcher : ProfileItem_Drawer_base, ILegend_item_base
    {
        public HorizontalLineStretcher(Polyline line, Transaction t, IKilometrageCalculator kmCalculator, double maxM, DrawProfileLog log) : base(null, t, null, log)
        {
            ItemDrawn += Mark;
            this.Polyline = line;
            this.MaxPx = maxM;
            this.KmCalculator = kmCalculator;
        }
        private double MaxPx { get; }

        public override Extents3d? BBox
        {
            get
            {
                return this.Polyline.GeomExtents;
            }
        }

        protected virtual IKilometrageCalculator KmCalculator { get; }

        private Polyline Polyline { get; set; }
        public override void Draw()
        {
            // Keeps the Y of the polyline's end point and changes only X: an end at (40,5) with
            // MaxPx 300 puts vertex 1 at (300,5).
            Point2d p = new Point2d(MaxPx, this.Polyline.EndPoint.Y);
            this.Polyline.SetPointAt(1, p);
            // The constructor subscribes Mark, so the event has at least one handler here.
            ItemDrawn(this, new ZWLibrary.EntityEventArgs(this.Polyline, ref this.tr));
        }


        public Extents3d? LegendBBox
        {
            get
            {
                return null;
            }
        }
        public void TransformLegend(Matrix3d matrix)
        {
            Point3d legStart = this.Polyline.StartPoint;
            Point3d p = legStart.TransformBy(matrix);
            this.Polyline.SetPointAt(0, p.As2D());
        }
        public List<Entity> LegendItems
        {
            get
            {
                return new List<Entity> { Polyline };
            }
        }

        protected void Mark(object sender, ZWLibrary.EntityEventArgs e)
        {
            new CrossectionHorizontalLineBuilder().Mark(e.entity, e.tr);
        }
    }
}
