/*
 * Extends crossection marking so that, after each picked point, survey points lying along the axis
 * segment before the pick are added automatically. The constructor hooks SearchForInternalPoints
 * to PointSelected and SetAxisLayer to EditComplete, and newPointSearcher removes the automatic
 * search when more than one code is used. The search builds a hexagon around that segment and
 * selects entities crossing it. It keeps the points inside it by a point-in-polygon test and adds
 * them sorted by distance from the segment start.
 */
using DTM;
using DTM.Model;
using DTM.Services;
using System;
using System.Collections.Generic;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using DTMPoint = DTM.Model.Point;

namespace RENMEVIO.Commands
{
    public class MarkCrossectionAuto_cmd : MarkCrossection_cmd
    {
        [CommandMethod("DTM:MarkCrossection")]
        public static new void Run()
        {
            MarkCrossectionAuto_cmd cmd = new MarkCrossectionAuto_cmd();

            if (!cmd.Initialize()) return;

            cmd.Evaluate();
        }

        protected MarkCrossectionAuto_cmd() : base()
        {
            PointSelected += SearchForInternalPoints;
            EditComplete += SetAxisLayer;
        }

        /// <summary>
        /// With more than one code the automatic search is unsubscribed, so later picks no longer
        /// trigger it.
        /// </summary>
        protected override IPoints_Provider newPointSearcher(List<string> codes)
        {
            if (codes.Count > 1)
            {
                PointSelected -= SearchForInternalPoints;
            }

            return base.newPointSearcher(codes);
        }

        /// <summary>
        /// Works on the segment ending at the axis point closest to the pick; parameter minus one
        /// gives the point one parameter unit earlier on the 3D polyline. Axes of length 0.1 or
        /// less and segments of length 1 or less are skipped. An exception is printed and the
        /// transaction is still committed.
        /// </summary>
        void SearchForInternalPoints(object sender, DTMPoint e)
        {
            if (Axis == null) return;

            _tr.StartTransaction();
            try
            {
                Polyline3d polyline =  _tr.Tr.GetObject(Axis.ObjectId, OpenMode.ForRead) as Polyline3d ;

                if (polyline.Length > 0.1)
                {
                    Point3d closest = polyline.GetClosestPointTo(e.ToZWPoint3d(), false);
                    double closestParameter =polyline.GetParameterAtPoint(closest);
                    Point3d beforeClosest = polyline.GetPointAtParameter(closestParameter - 1);

                    if (beforeClosest.DistanceTo(closest) > 1)
                    {
                        IPoints_Provider pointToAdd = SelectPointsBetween(beforeClosest, closest);
                        AddPointsToAxis(pointToAdd);
                    }
                }
            }
            catch(System.Exception ex)
            {
                ZWPrinter.Print(ex.Message);
            }
            _tr.CommitTransaction();
        }

        /// <summary>
        /// The hexagon is both segment ends plus points offset by 1.5 times the perpendicular
        /// vector on each side. The crossing selection only gives candidates; IsInside then tests
        /// each RENMEVIO_Point's X and Y against the same hexagon.
        /// </summary>
        private IPoints_Provider SelectPointsBetween(Point3d px_1, Point3d px)
        {
            var vector =  px - px_1;
            var normalDir = vector.GetPerpendicularVector() * 1.5;
            Point3dCollection poligon = new Point3dCollection();
            poligon.Add(px_1);
            poligon.Add(px_1 + normalDir);
            poligon.Add(px + normalDir);
            poligon.Add(px);
            poligon.Add(px - normalDir);
            poligon.Add(px_1 - normalDir);
            ObjectIdCollection ids =  SSGet.ByCrossingPoligon(poligon);

            PointsList points = new PointsList();

            foreach (ObjectId id in ids)
            {
                if ( RENMEVIO_EntityFactory.Create(id, _tr.Tr, OpenMode.ForWrite) is  RENMEVIO_Point dtmPoint)
                {
                    IPoints_Provider boundaryPoints = new ZWPointsToCoordinates(poligon);
                    if (IsInside(boundaryPoints, dtmPoint.Position))
                    {
                        points.Add(dtmPoint.Position);
                    }
                }
            }

            return new SortedByDistance(points, px_1.ToDTMPoint());
        }

        /// <summary>
        /// Points on an edge count as inside. Otherwise a ray toward +X is cast, and each edge
        /// straddling the point's Y toggles the result when it crosses to the right. Example:
        /// square (0,0),(2,0),(2,2),(0,2) and point (1,1): only the edge at x = 2 toggles, so the
        /// point is inside. Fewer than three vertices give false.
        /// </summary>
        public bool IsInside(IPoints_Provider boundary, DTM.Model.Point position)
        {
            if (boundary?.Points == null || boundary.Points.Count < 3)
                return false;

            var polygon = boundary.Points;
            int n = polygon.Count;
            const double epsilon = 1e-9;

            // Punkt na brzegu liczymy jako wewnętrzny
            for (int i = 0; i < n; i++)
            {
                var a = polygon[i];
                var b = polygon[(i + 1) % n];

                if (IsPointOnSegment(position, a, b, epsilon))
                    return true;
            }

            // Klasyczny algorytm ray-casting
            bool inside = false;
            for (int i = 0; i < n; i++)
            {
                var a = polygon[i];
                var b = polygon[(i + 1) % n];

                bool aBelow = a.Y > position.Y;
                bool bBelow = b.Y > position.Y;

                // The straddle check also guarantees b.Y differs from a.Y, so the division below
                // never divides by zero.
                if (aBelow != bBelow)
                {
                    double xIntersect = a.X + (b.X - a.X) * (position.Y - a.Y) / (b.Y - a.Y);
                    if (position.X < xIntersect)
                    {
                        inside = !inside; 
                    }
                }
            }

            return inside;
        }

        /// <summary>
        /// Sprawdza, czy punkt P leży na odcinku AB (z dokładnością epsilon).
        /// </summary>
        private static bool IsPointOnSegment(DTM.Model.Point p, DTM.Model.Point a, DTM.Model.Point b, double epsilon)
        {
            // Collinear means the cross product is within epsilon, an absolute bound not scaled by
            // segment length, and a dot product between 0 and the squared length keeps P between A
            // and B. Example: A(0,0), B(4,0): P(2,0) gives dot 8 ≤ 16, true; P(5,0) gives 20,
            // false.
            bool colinear = Math.Abs((b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X)) <= epsilon;
            if (!colinear) return false;

            double dot = (p.X - a.X) * (b.X - a.X) + (p.Y - a.Y) * (b.Y - a.Y);
            if (dot < -epsilon) return false;

            double abLenSq = (b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y);
            if (dot > abLenSq + epsilon) return false;

            return true;
        }

        /// <summary>
        /// Collects positions of the descriptions DescriptionsLike selects with the pattern ^P\d+;
        /// every item must be a RENMEVIO_Description for the cast.
        /// </summary>
        protected IPoints_Provider crossections
        {
            get
            {
                PointsList points = new PointsList();

                IDTM_ItemsProvider crossectionDescriptions = new DescriptionsLike(Descriptions, "^P\\d+");

                foreach (IDTM_Item item in crossectionDescriptions.Items)
                {
                    points.Add(((RENMEVIO_Description)item).Position);
                }

                return points;
            }
        }
    }
}
