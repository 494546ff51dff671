/*
 * Applies an elevation edit to a point block. It reads the block's point data, replaces H, writes
 * the data back within the event's transaction, and then reinitializes the points repository.
 */
using System;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public class ElevationChangedEventArgs:EventArgs
    {
        public ObjectId BlockId { get;  set; }
        public double NewValue { get;  set; }
        public Transaction Transaction { get; set; }
    }
    public class PointElevationUpdater
    {

        internal static void Evaluate(ElevationChangedEventArgs args)
        {
            var block = args.Transaction.GetObject(args.BlockId, OpenMode.ForRead) as BlockReference;
            var prop = PointBuilder.Create(block,args.Transaction);
            // Blocks without application data are left untouched.
            if (!prop.HasValue) return;
            var p = prop.Value;
            p.H=args.NewValue;
            var bld = new PointBuilder(p);
            // The block was opened read-only, so it is upgraded before its data is rewritten.
            block.UpgradeOpen();
            bld.Mark(block, args.Transaction);
            Model.PointsRepo.Initialize();
        }

    }
}
