/*
 * Writes elevation labels along an edge instead of the axis: the base gets a null axis id, and the
 * edge id kept here supplies points, legend kind and format. Points come from PointsOfEdgeByAxis
 * with the kilometrage calculator and are scaled by the profile factors before labels are placed.
 */
using DTM.Model;
using DTM.Profile;
using DTM.Services;
using System.Collections.Generic;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Profile
{
    public class HLabelEdgeDrawer : ElevationDrawer
    {
        ObjectId Edge;
        IKilometrageCalculator KmCalc { get; set; }
        public HLabelEdgeDrawer(ObjectId ed, IKilometrageCalculator kmCalc, BlockTableRecord def, Transaction t, IProfileConfig cfg, DrawProfileLog log, Library.Config dcfg, string elevationPrompt) :
            base(ObjectId.Null, def, t, kmCalc,  cfg, log, dcfg, elevationPrompt) 
        {
            KmCalc = kmCalc;

            Edge = ed;
        }

        List<Point2d> EdgeCoordinates
        {
            get
            {

                // Rebuilt on every read; X is scaled with XFactor*100 and Y with YFactor*100, the
                // same factor ElevationDrawer.Contents divides by.
                List<Point> coords = new PointsOfEdgeByAxis(tr, KmCalc, Edge).Points;      //wszystkie punkty krawędzi
                List<Point> sCoords= new CoordinatesScaler(this.config.XFactor * 100, this.config.YFactor * 100).Calculate(coords);
                var ret = new List<Point2d>();
                sCoords.ForEach(u => ret.Add(new Point2d(u.X, u.Y)));
                return ret;
            }
        }

        protected override List<Point2d> CoordinatesToDraw
        {
            get
            {
                return this.EdgeCoordinates;
            }
        }

        protected override string LegendContents
        {
            get
            {
                // Each "@Kind" in the configured LegendLabel text becomes the edge kind, so "Edge
                // @Kind" with kind "top" reads "Edge top".
                return drawercfg.AsString("LegendLabel").Replace("@Kind", EdgeKind);
            }
        }

        private string EdgeKind
        {
            get
            {
                var renmevio_edge = RENMEVIO_EntityFactory.Create(this.Edge, this.tr) as RENMEVIO_Edge;
                // The kind is empty when the factory does not yield a RENMEVIO_Edge for this id.
                if (renmevio_edge == null) return "";
                return renmevio_edge.Kind;
            }
        }

        protected override Entity BaseItem
        {
            get
            {
                return this.tr.GetObject(this.Edge, OpenMode.ForRead) as Entity;
            }
        }
    }
}
