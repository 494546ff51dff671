using System;

namespace RENMEVIO.ImportPoints
{
    public partial class PointsDrawer
    {
        /// <summary>raised after each point block is inserted (inside the drawer's transaction)</summary>
        public EventHandler<PointEventArgs> PointInserted;
    }
}
