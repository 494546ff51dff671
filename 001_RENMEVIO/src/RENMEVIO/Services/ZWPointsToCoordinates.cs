/*
 * Converts between a ZWCAD Point3dCollection and a list of model points, mapping X, Y and Z to X,
 * Y and H.
 */
using DTM;
using DTM.Model;
using System.Collections.Generic;
using ZwSoft.ZwCAD.Geometry;
using ZWLibrary;

namespace RENMEVIO.Services
{
    public class ZWPointsToCoordinates : IPoints_Provider
    {
        private ZwSoft.ZwCAD.Geometry.Point3dCollection zwpoints; 

        public ZWPointsToCoordinates(Point3dCollection points) { zwpoints = points; }

        
        /// <summary>
        /// Each get builds a new list, so editing the returned list does not change the stored
        /// collection.
        /// </summary>
        public List<DTM.Model.Point> Points
        {
            get
            { 
                var points = new List<DTM.Model.Point>();
                foreach(Point3d p in zwpoints)
                {
                    points.Add(new DTM.Model.Point(p.X, p.Y, p.Z, ""));
                }
                return points;
            }
            set
            {
                // Set replaces the stored collection with a new one, so the collection passed to
                // the constructor is no longer used.
                zwpoints = new Point3dCollection();
                value.ForEach(delegate (DTM.Model.Point p) { zwpoints.Add(new ZwSoft.ZwCAD.Geometry.Point3d(p.X, p.Y, p.H)); });
            }
        }       

    }
}
