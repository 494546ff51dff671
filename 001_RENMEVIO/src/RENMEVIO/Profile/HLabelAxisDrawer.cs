/*
 * Writes elevation labels at every axis vertex, on the row of the attribute whose prompt contains
 * "@Axis". No legend text is given, and the axis entity itself is the legend's format source.
 */
using DTM.Model;
using DTM.Profile;
using DTM.Services;
using System.Collections.Generic;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Profile
{
    public class HLabelAxisDrawer : ElevationDrawer
    {
        public HLabelAxisDrawer(ObjectId ax, BlockTableRecord def, Transaction t, IKilometrageCalculator kmCalculator, IProfileConfig profilecfg, DrawProfileLog log, Library.Config dcfg) 
            : base(ax, def, t, kmCalculator, profilecfg, log, dcfg, "@Axis")
        {
        }
        protected override string LegendContents => "";

        protected override List<Point2d> CoordinatesToDraw
        {
            get
            {
                // Axis points are used as they come, without the factor scaling the edge drawer
                // applies.
                List<Point> coords = this.AxisCoordinates;
                var ret = new List<Point2d>();
                coords.ForEach(u => ret.Add(new Point2d(u.X, u.Y)));
                return ret;
            }
        }
        protected override Entity BaseItem
        {
            get
            {
                return this.tr.GetObject(Axis, OpenMode.ForRead) as Entity;
            }
        }

    }
}
