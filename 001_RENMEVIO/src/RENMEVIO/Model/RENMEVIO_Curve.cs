/*
 * Wraps a 3D polyline in the drawing and edits its vertices through the transaction the wrapper
 * was opened with. Contains, Points, RemoveVertex and MoveVertex walk the polyline's vertex IDs in
 * order and open each vertex in that transaction, matching positions within 0.01. Appending and
 * inserting first check Contains, so a point near an existing vertex is not added twice. Insert
 * failures are printed, while remove and move failures are raised through Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

using ZWLibrary;
using Library;

namespace RENMEVIO.Model
{
    public abstract class RENMEVIO_Curve : RENMEVIO_Entity
    {

        /// <summary>
        /// Receives exception messages from RemoveVertex and MoveVertex, with this wrapper as
        /// sender; if no handler is attached, they are dropped.
        /// </summary>
        public EventHandler<string> Log;

        public RENMEVIO_Curve(Entity e) : base(e) { }

        public RENMEVIO_Curve(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode) { }

        /// <summary>
        /// Curve is Polyline3d !!!!!
        /// </summary>
        public override Entity entity
        {
            get { return Curve; }
            // The base constructors store through this setter, and an entity that is not a
            // Polyline3d leaves Curve null.
            set { Curve = value as Polyline3d; }
        }

        /// <summary>
        /// curve casted to Polyline3d
        /// </summary>
        public Polyline3d Curve { get; set; }


        public ObjectId LastVertex
        {
            get
            {
                ObjectIdCollection collect = new ObjectIdCollection();
                // Enumerating the polyline yields its vertex IDs in order, so copying them lets
                // the last one be picked by index.
                foreach (ObjectId id in Curve) collect.Add(id);

                if (collect.Count == 0) return ObjectId.Null;

                return collect[collect.Count - 1];

            }
        }


        public void RemoveLastVertex()
        {
            var id = LastVertex;
            if (id.IsNull) return;

            var v = tr.GetObject(id, OpenMode.ForWrite) as PolylineVertex3d;
            v.Erase();

            Curve.RecordGraphicsModified(true);
        }

        public Point3d? LastVertexPosition
        {
            get
            {
                var id = LastVertex;
                if (id.IsNull) return null;

                var v = tr.GetObject(id, OpenMode.ForWrite) as PolylineVertex3d;
                return v.Position;
            }
        }

        /// <summary>
        /// after RENMEVIO_Curve object is closed  in Dispose.
        /// </summary>
        internal void AppendVertex(Point p)
        {
            var p3d = p.ToZWPoint3d();
            // Skips the point when any vertex already lies within 0.01 of it, so appending the
            // same point repeatedly adds only one vertex.
            if (Contains(p3d)) return;

            var vertex = new PolylineVertex3d(p.ToZWPoint3d());
            Curve.AppendVertex(vertex);
            vertex.Dispose();
        }


        /// <summary>
        /// inserts a vertex between points on the curve in 2d distance.
        /// </summary>
        internal void InsertVertex(Point p)
        {

            try
            {
                var vp = p.ToZWPoint3d();

                if (Contains(vp)) return;

                var vertex = new PolylineVertex3d(p.ToZWPoint3d());

                // Projects p onto the polyline without extending it, and the whole part of that
                // point's parameter picks the vertex counter to stop at. Example: a projection at
                // parameter 2.4 floors to 2, so the loop stops at the third vertex ID and passes
                // it to InsertVertexAt as the reference vertex.
                var closest = Curve.GetClosestPointTo(vp, false);
                var margin = (int)Math.Floor(Curve.GetParameterAtPoint(closest));


                int i = 0;
                foreach (ObjectId id in Curve)
                {
                    if (i == margin)
                    {
                        Curve.InsertVertexAt(id, vertex);
                        break;
                    }
                    i++;
                }

                vertex.Dispose();
            }
            catch (Exception ex)
            {
                // Errors go to ZWPrinter.Print and are not rethrown; unlike the other edits, Log
                // is not raised here.
                ZWPrinter.Print(ex);
            }
        }



        /// <summary>
        /// after RENMEVIO_Curve object is closed  in Dispose.
        /// </summary>
        internal void RemoveVertex(Point p)
        {

            var vp = p.ToZWPoint3d();

            try
            {

                // Every vertex within 0.01 of p is erased, not only the first match.
                foreach (ObjectId id in Curve)
                {
                    var v = tr.GetObject(id, OpenMode.ForWrite) as PolylineVertex3d;

                    if (v.Position.DistanceTo(vp) < 0.01)
                    {
                        v.Erase();
                        Curve.RecordGraphicsModified(true);
                        v.Dispose();

                    }
                }

            }
            catch (Exception ex)
            {
                Log?.Invoke(this, ex.Message);
            }

        }

        /// <summary>
        /// Do some vertex belong to a curve.
        /// </summary>
        public bool Contains(Point3d px, double precision = 0.01)
        {
            foreach (ObjectId id in Curve)
            {
                var v = tr.GetObject(id, OpenMode.ForRead) as PolylineVertex3d;

                // The comparison is strict: with the default 0.01, a vertex 0.005 from px matches,
                // but one exactly 0.01 away does not.
                if (v.Position.DistanceTo(px) < precision)
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Vertexes of poyline translated to Points
        /// </summary>
        public List<Point> Points
        {
            get
            {
                var result = new List<Point>();


                foreach (ObjectId id in Curve)
                {
                    var v = tr.GetObject(id, OpenMode.ForRead) as PolylineVertex3d;
                    // Positions become model points with empty numbers, in the polyline's vertex
                    // order; the setter below ignores its value.
                    result.Add(v.Position.ToDTMPoint());
                }

                return result;
            }

            set { }
        }

        /// <summary>
        /// Returns distance from the beginning of a curve. 
        /// Locates a point on the curve and measures to one closest to argument p.
        /// </summary>
        public double GetDistAt(Point px)
        {
            // Example: on a straight polyline from (0,0,0) to (100,0,0), px at (30,5,0) projects
            // to (30,0,0), giving 30.
            var point = Curve.GetClosestPointTo(px.ToZWPoint3d(), false);
            return Curve.GetDistAtPoint(point);
        }


        /// <summary>
        /// Returns closest point to argument from a curve.
        /// </summary>
        public Point? GetClosestPoint(Point px)
        {
            var point = Curve.GetClosestPointTo(px.ToZWPoint3d(), false);
            // This always returns a value, and the projection does not extend the curve past its
            // ends.
            return point.ToDTMPoint();
        }


        /// <summary>
        /// move vertex from oldPosition to newPosition
        /// </summary>
        public void MoveVertex(Point3d oldPosition, Point3d newPosition)
        {
            
            try
            {
                // Upgrades the polyline to write when it was opened for read, before any vertex is
                // changed.
                if (!Curve.IsWriteEnabled) Curve.UpgradeOpen();

                foreach (ObjectId id in Curve)
                {
                    var v = tr.GetObject(id, OpenMode.ForWrite) as PolylineVertex3d;
                    

                    if (v != null)
                    {
                        // Every vertex within 0.01 of oldPosition moves, so coincident vertices
                        // move together.
                        if (v.Position.DistanceTo(oldPosition) < 0.01)
                        {
                            v.Position = newPosition;
                            Curve.RecordGraphicsModified(true);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log?.Invoke(this, ex.Message);
            }

        }
    }
}
