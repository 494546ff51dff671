/*
 * Applies a number edit to a point block. It reads the block's point data, replaces Nr, rewrites
 * the data in the event's transaction after upgrading the block for write, and then reinitializes
 * the points repository. Blocks without data are skipped.
 */
using RENMEVIO.UI.Reactors;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public class PointNumberUpdater 
    {
        

        internal static void Evaluate(NumberChangedEventArgs args)
        {
            var block = args.Transaction.GetObject(args.BlockId, OpenMode.ForRead) as BlockReference;
            var prop = PointBuilder.Create(block,args.Transaction);
            if (!prop.HasValue) return;
            var p = prop.Value;
            p.Nr = args.NewValue;
            var bld = new PointBuilder(p);
            block.UpgradeOpen();
            bld.Mark(block, args.Transaction);
            Model.PointsRepo.Initialize();
        }
    }
}
