/*
 * Keeps curves attached to a moved point block. On each BlockMoved from the shared
 * BlockMoveTracker, it checks whether the moved block is a RENMEVIO_Point. If so, curves near the
 * old position that contain that position have their matching vertex moved to the new position.
 * Initialize subscribes and activates the tracker. Suppress, set through Disable and Enable, skips
 * the update but keeps the subscription.
 */
using System;
using ZwSoft.ZwCAD.ApplicationServices;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZWLibrary;
using RENMEVIO.Model;
using RENMEVIO.Services;

namespace RENMEVIO.UI
{
    public class PointMoveReactor
    {
        public static bool Suppress = false;

        public static void Initialize()
        {
            var tracker = BlockMoveTracker.Instance;
            tracker.BlockMoved -= UpdateAxis;
            tracker.BlockMoved += UpdateAxis;
            tracker.Activate();
        }

        /// <summary>
        /// Transactions start on the active document's database, not on the event's Document.
        /// </summary>
        static Database db => Core.Application.DocumentManager.MdiActiveDocument.Database;

        static void UpdateAxis(BlockMoveEventArgs e)
        {
            if (Suppress) return;

            try
            {
                // Half-size of the search box. For an old position of (10,20), Curves_Finder gets
                // extents from (9.7,19.7) to (10.3,20.3).
                double deltaLength = 0.3;
                ZwSoft.ZwCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;

                if (tm is null) return;

                using (var tr = tm.StartTransaction())
                {
                    try
                    {
                        // The handle from the event is turned back into an ObjectId within this
                        // transaction.
                        ZWLibrary.ZWObjectId zw_poid = new ZWLibrary.ZWObjectId(e.BlockHandle.ToString(), tr);

                        RENMEVIO_Entity ent = RENMEVIO_EntityFactory.Create(zw_poid.Id, tr);

                        if (!(ent is RENMEVIO_Point))
                        {
                            return;
                        }

                        DTM.Model.IDTM_ItemsProvider curvesFinder = new Curves_Finder(
                            new Extents3d(e.OldPosition + new Vector3d(-deltaLength, -deltaLength, 0),
                                          e.OldPosition + new Vector3d(deltaLength, deltaLength, 0)), tr);

                        foreach (RENMEVIO_Curve curve in curvesFinder.Items)
                        {
                            // Only curves containing the old point within 0.1 are edited, and each
                            // is upgraded to write before MoveVertex.
                            if (curve.Contains(e.OldPosition, 0.1))
                            {
                                curve.entity.UpgradeOpen();
                                curve.MoveVertex(e.OldPosition, e.NewPosition);
                            }
                        }
                    }
                    catch (Exception exc) { ZWLibrary.ZWPrinter.Print(exc.Message); }
                    finally
                    {
                        // Commit runs in finally. Edits already made are kept even if a later
                        // curve throws, and the transaction is also committed on the early return
                        // for blocks that are not points.
                        tr.Commit();
                    }
                }
            }
            catch (Exception) { return; }
        }

        internal static void Disable() { Suppress = true; }
        internal static void Enable() { Suppress = false; }
    }
}
