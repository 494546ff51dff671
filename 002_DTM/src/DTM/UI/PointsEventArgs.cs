/*
 * Event arguments that carry a list of Model.Point, holding the same list reference that was
 * passed in.
 */
using System;
using System.Collections.Generic;

namespace DTM.UI
{
    public class PointsEventArgs : EventArgs
    {
        public List<Model.Point> Points;

        public PointsEventArgs(List<Model.Point> pts)
        {
            Points = pts;
        }
    }
}
