using System;
using System.Collections.Generic;
using System.Linq;
using DTM.Model;
using DTM.Services;
using DTM;


namespace RENMEVIO.Model
{
    /// <summary>
    /// Provides points from the repo by their numbers.
    /// </summary>
    internal class PointsByCodes : IPoints_Provider
    {

        internal PointsByCodes(List<string> pointsNumbers)
        {
            PointsNumbers = pointsNumbers;
            result = new List<Point>();

            PointFound += AddPoint;
        }


        /// <summary>
        /// Action to add point to result
        /// </summary>
        public Action<Point> PointFound;

        private void AddPoint(Point px)
        {
            result.Add( px);
        }

        // queried PointsNumbers
        private List<string> PointsNumbers;
        private List<Point> result;

        /// <summary>
        /// Every read clears and refills the same list instance. Numbers missing from the repo are
        /// skipped, order follows PointsNumbers, and repeated numbers give repeated points.
        /// </summary>
        public List<Point> Points
        {

            get
            {
                result.Clear();

                // foreach point number query it in the repo.
                foreach( var px in PointsNumbers)
                {
                    // Each PointsRepo instance reads the same static dictionary.
                    var possiblePoint = new PointsRepo().Get(px);
                    if (possiblePoint != null)
                    {
                        PointFound?.Invoke(possiblePoint.Value);
                    }
                        
                }

                // return the result
                return result;

            }
            // Assigning has no effect.
            set
            {
                // not used 
            }
        }
    }
}
