/*
 * Draws one edge of the profile as a polyline in the profile block definition, then gives it the
 * look of the source edge. Draw builds the points from EdgeCoordinates and raises ItemDrawn, and
 * the constructor hooks SetRealColor to that event. SetRealColor copies colour, layer, linetype,
 * linetype scale and line weight from Format onto the new polyline.
 */
using System.Collections.Generic;
using RENMEVIO.Services;
using RENMEVIO.Model;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using DTM;
using DTM.Model;
using DTM.Profile;
using DTM.Services;

namespace RENMEVIO.Profile
{
    public class EdgeDrawer: ProfileItem_Drawer_base
    {
        public EdgeDrawer(ObjectId edge, IKilometrageCalculator kmCalc, BlockTableRecord def, Transaction t, IProfileConfig cfg, double baselevel, DrawProfileLog log)
            : base(def,t,cfg,log)
        {
            BaseLevel = baselevel;
            KmCalc = kmCalc;
            Edge = edge;
            // Subscribed here so that each Draw call restyles the polyline it has just created.
            ItemDrawn += SetRealColor;
        }
        IKilometrageCalculator KmCalc { get;set; } 
        public ObjectId Edge {get;set;}
        
        public Entity Format
        {
        	// An explicitly set entity wins; otherwise the style is read from the edge entity on
        	// each access.
        	get{ if (_format != null)  return _format;
        	     return tr.GetObject(Edge, OpenMode.ForRead) as Entity;
        	}
        	set{_format = value;}
        }
        Entity _format;
        protected double BaseLevel;
        public override void Draw()
        {
        	ZWDrawer.AddPolyline(EdgeCoordinates, tr, ref DrawnEdge, Definition);
            ItemDrawn?.Invoke(null, new EntityEventArgs(DrawnEdge, ref tr));
        }
        void SetRealColor(object sender, EntityEventArgs e)
        {
        	e.entity.Color = Format.Color;
        	e.entity.Layer = Format.Layer;
        	e.entity.Linetype = Format.Linetype;
        	e.entity.LinetypeScale = Format.LinetypeScale;
        	e.entity.LineWeight = Format.LineWeight;
        }

        Polyline DrawnEdge;

        List<Point2d> EdgeCoordinates
        {
            get
            {
                var Points = new PointsOfEdgeByAxis(tr, KmCalc, Edge).Points;
                // Both axes are multiplied by their factor times 100, so an XFactor of 0.5 scales
                // X by 50.
                var Scaled = new CoordinatesScaler(config.XFactor*100, config.YFactor*100).Calculate(Points);
                IElevationRangeReader elevationRange = new ElevationWithBase(BaseLevel, PointsRepo.ToList());
                // Shifts the points down by the first value of the elevation range in drawing
                // units, so with YFactor 0.1 and a value of 100 the points move down by 1000.
                var atBottomY = new CoordinatesMover(0, -elevationRange.Range.Item1 * config.YFactor * 100).Calculate(Scaled);
                List<Point2d> result = new List<Point2d>();
                atBottomY.ForEach(u => result.Add(new Point2d(u.X, u.Y)));
                return result;
            }
        }
        

        public override Extents3d? BBox
        {
        	// A null box counts as 0 when ProfileDrawer aligns items vertically.
        	get { return null;}
        }
    }
}
