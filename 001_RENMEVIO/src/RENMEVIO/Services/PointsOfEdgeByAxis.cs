/*
 * Turns each vertex of a 3D edge polyline into a profile point. X is the vertex's kilometrage
 * along the axis, as given by the calculator, and Y is the vertex's height. The setter ignores
 * assignments.
 */
using DTM;
using DTM.Model;
using DTM.Services;
using System.Collections.Generic;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Services
{
    public class PointsOfEdgeByAxis : IPoints_Provider
    {
        private Transaction Tr;
        private IKilometrageCalculator KmCalc { get; set; }
        private ObjectId Edge;

        public PointsOfEdgeByAxis(Transaction tr, IKilometrageCalculator kmCalc, ObjectId edge)
        { Tr = tr; Edge = edge; KmCalc = kmCalc; }

        public List<Point> Points 
        { 
            get 
            {
                Polyline3d pl = Tr.GetObject(Edge, OpenMode.ForRead) as Polyline3d;
                List<Point> coords = new List<Point>();
                // Enumerating the polyline gives its vertex ids in order, so the points follow the
                // edge's vertex order.
                foreach (ObjectId id in pl)
                {
                    var vertex = Tr.GetObject(id, OpenMode.ForRead) as PolylineVertex3d;
                    Point3d pk = vertex.Position;
                    double Km = KmCalc.GetAt(pk.ToDTMPoint());
                    // Same layout as the axis profile: X is the kilometrage, Y is the height Z, H
                    // is 0.
                    coords.Add(new Point(Km, pk.Z, 0, ""));
                }
                return coords; 
            } 
            // Assignments are ignored; the points always come from the edge geometry.
            set { }
        }
    }
}
