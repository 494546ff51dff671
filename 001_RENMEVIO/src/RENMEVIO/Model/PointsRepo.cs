using DTM;
using DTM.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using RENMEVIO.Services;

namespace RENMEVIO.Model
{
    /// <summary>
    /// All instances share one static dictionary keyed by point number.
    /// </summary>
    public class PointsRepo : IPointsRepo, IPoints_Provider
    {

        // public property used by the MainForm
        public List<DTM.Model.Point> Points
        {
            // Returns a new list on each read, so changing it does not change the repo.
            get { return points.Values.ToList(); }
            set
            {
                // Merges: a point with an existing number replaces the stored one, and all other
                // points stay.
                foreach ( var p in value){
                    points[p.Nr] = p;
                }
            }
            
        }

        /// <summary>
        /// gets point from repo by Nr
        /// </summary>
        /// <param name="p">key</param>
        /// <returns>Point or null</returns>
        public DTM.Model.Point? Get(string p)
        {
            if (points.ContainsKey(p))
                return points[p];

            return null;
        }

        /// <summary>
        /// gets point from repo closest to p in 2D
        /// </summary>
        /// <returns>Point or null</returns>
        public DTM.Model.Point? Get2DClosest(DTM.Model.Point p)
        {
            var list = Points;
            if (list == null) return null;
            if (list.Count == 0) return null;

            // An empty repo gives null. On equal distances the point met first is kept.
            double dist = p.Distance2D(list[0]);
            DTM.Model.Point minimal = list[0];
            foreach(var px in list)
            {
                var currentDistance = p.Distance2D(px);
                if (currentDistance < dist)
                {
                    dist = currentDistance;
                    minimal = px;
                }
            }

            return minimal;
        }


        /// <summary>
        /// Used in Config Drawing from List of points.
        /// gets current points from the repo.
        /// </summary>
        public static IPoints_Provider ToList()
        {
            // The provider gets a snapshot taken now, so later repo changes are not seen by it.
            return new PointsList(points?.Values.ToList() ?? new List<DTM.Model.Point>());
        }

        /// <summary>
        /// gets points from the blocks and repopulates the repo
        /// </summary>
        public static void Initialize()
        {
            // clearing the repo
            points.Clear();

            
            var getterFromBlocks = new PointsImporterFromBlocksInModel();
            getterFromBlocks.Import();

            foreach( var p in getterFromBlocks.Points)
            {
                points[p.Nr] = p;
            }

        }

        /// <summary>
        /// Points reposited in the repo.
        /// </summary>
        private static Dictionary<string, DTM.Model.Point> points { get; set; } = new Dictionary<string, DTM.Model.Point>();

        /// <summary>
        /// internally used to update Repo
        /// </summary>
        internal static void Add( DTM.Model.Point point)
        {
            // adding new not existing point using it's number
            if (!String.IsNullOrEmpty(point.Nr))
            {

                // A point with an empty or already used number never overwrites; it goes under a
                // "*N" key instead. Its own Nr is not changed.
                if (!points.ContainsKey(point.Nr))
                {
                    points[point.Nr] = point;
                    return;
                }
            }


            // otherwise storing the point under the first free key
            var emptyKey = findFirstEmptyKey();
            // Example: with "*0" and "*1" taken, the point is stored under "*2".
            points[emptyKey] = point;

        }

        internal static void Update(string Nr, DTM.Model.Point point)
        {
            // Inserts or overwrites under Nr without any check.
            points[Nr] = point;
        }

        /// <summary>
        /// first unused "*_NUMBER_" key used for undesignated points.
        /// </summary>
        private static string findFirstEmptyKey()
        {
            // try counting
            int i = 0;
            while (true) {
                string key = "*" + i.ToString();
                if (!points.ContainsKey(key))
                    return key;

                i++;
            }

        }


        /// <summary>
        /// return nr of new point + 1 in existing repo
        /// </summary>
        public string NextPointNumber
        {
            get
            {
                // Numbers that are not integers, and values of 0 or less, are ignored. Example:
                // "5", "12", "A3" give "13", and a repo with no numeric numbers gives "1".
                int i = 0;
                foreach (var p in Points)
                {
                    bool Converted = int.TryParse(p.Nr, out int newPointNr);
                    if (Converted)
                    {
                        if ( newPointNr > i)
                        {
                            i = newPointNr;
                        }
                    }
                }

                return (i + 1).ToString();
            }
        }



    }
}
