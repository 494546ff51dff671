namespace RENMEVIO.ImportPoints
{
    public partial class PointEventArgs
    {
        /// <summary>the measured point drawn as the block</summary>
        public DTM.Model.Point Point { get; }
    }
}
