/*
 * Removes the arrowheads of user-picked multileaders by pointing each one's arrow symbol at the
 * "_NONE" block. Only the multi-selection is set up, so the inherited Initialize and Evaluate
 * drive it. The base class opens each picked leader for write and calls Update. GetNoneArrowheadId
 * supplies the block id and brings the block into the drawing through the DIMBLK system variable
 * when the block table lacks it.
 */
using RENMEVIO.Commands.SubCommands;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using RENMEVIO.Services;
using ZWLibrary;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.Commands
{
    public class Description_Arrow_off_cmd :
        DescriptionsFormat_cmd
    {
        #region Life cycle

        [CommandMethod("DTM:Descriptions_Arrow")]
        public static void Run()
        {
            var cmd = new Description_Arrow_off_cmd();
            if (!cmd.Initialize()) return;
            cmd.Evaluate();
        }

        private Description_Arrow_off_cmd()
            : base()
        {
            this.DescriptionsToFormatSelector =
                new LetUserSelectManyDescriptions(
                    texts.get("IDS_Descriptions_NoArrow_SelectMLeaders_prompt"),
                    texts.get("IDS_Descriptions_NoArrow_InvalidSelection_prompt"));

            this.DescriptionsToFormatSelector.DescriptionSelected +=
                this.Update;
        }

        #endregion

        #region Implementation

        protected override void Update(MLeader mleader, Transaction tr)
        {
            // The lookup runs again for every selected leader, each time in its own transaction
            // started inside the caller's.
            mleader.ArrowSymbolId = Description_Arrow_off_cmd
                .GetNoneArrowheadId(doc.Database);
        }

        #endregion

        /// <summary>
        /// Returns the "_NONE" block id, or ObjectId.Null if the block is still absent after the
        /// DIMBLK step. When the block already exists, the transaction has only read data and is
        /// disposed without commit.
        /// </summary>
        public static ObjectId GetNoneArrowheadId(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt =
                    (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

                // Check if "_NONE" Block exists
                if (bt.Has("_NONE"))
                {
                    return bt["_NONE"];
                }
                else
                {
                    // Store the current DIMBLK system variable
                    object dimblkVariable = ZwSoft.ZwCAD.ApplicationServices.Core.Application.GetSystemVariable("DIMBLK");

                    // Set the DIMBLK system variable to "_NONE"
                    try
                    {
                        // Setting DIMBLK to a named arrowhead makes the host load that arrowhead's
                        // block into the drawing. A failure here is swallowed, and the retry below
                        // then yields ObjectId.Null. The earlier value is restored in finally
                        // whenever it was read.
                        ZwSoft.ZwCAD.ApplicationServices.Core.Application.SetSystemVariable("DIMBLK", "_NONE");
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Restore the original DIMBLK system variable
                        if (dimblkVariable != null)
                        {
                            ZwSoft.ZwCAD.ApplicationServices.Core.Application.SetSystemVariable("DIMBLK", dimblkVariable);
                        }
                    }

                    // Retry obtaining the "_NONE" ObjectId
                    ObjectId noneArrowheadId = ObjectId.Null;
                    if (bt.Has("_NONE"))
                    {
                        noneArrowheadId = bt["_NONE"];
                    }

                    tr.Commit();

                    return noneArrowheadId;
                }
            }
        }
    }
}
