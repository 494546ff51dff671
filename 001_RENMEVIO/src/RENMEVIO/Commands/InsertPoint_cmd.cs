/*
 * Inserts one survey point block interactively. A drawer is set up with the ZWGEO_PT template and
 * the remembered point size, and draws a point at the origin with the repository's next number.
 * Two handlers on its PointInserted event then write the number attribute and let the user drag
 * the block into place. All of this happens inside one transaction that is committed at the end.
 */
using System;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.DatabaseServices;

using Library;
using ZWLibrary;

using DTM.Services;
using DTM.Model;
using DTM.UI.ImportPoints;
using RENMEVIO.Model;
using RENMEVIO.UI;
using RENMEVIO.ImportPoints;

namespace RENMEVIO.Commands
{
    class InsertPoint_cmd : Point_cmd
    {
        public string PointTemplate => RENMEVIO_Application.TemplatesPath + @"Points\ZWGEO_PT";

        [CommandMethod("DTM:InsertPoint")]
        public static void Run()
        {
            InsertPoint_cmd cmd = new InsertPoint_cmd();
            if (!cmd.Initialize()) return;

            cmd.Evaluate();
        }

        protected override void Evaluate()
        {
            try
            {
                base.Evaluate();

                IPointsRepo pointsRepo = new PointsRepo();
                ImportPoints_draw_cfg drwcfg = new ImportPoints_draw_cfg();
                drwcfg.Point_Template = PointTemplate;
                drwcfg.PointSize = (double)Mem.size;

                ImportPointsLog pil = new ImportPointsLog( new Logger_Command() );

                using (var t = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    PointsDrawer drwr = new PointsDrawer(drwcfg, t, pil);
                    // Handlers run in subscription order, so NUMER is written before the jig
                    // starts.
                    drwr.PointInserted += SetAttribute;
                    drwr.PointInserted += Move;

                    string nr = pointsRepo.NextPointNumber;
                    drwr.Draw( new Point(0, 0, 0, nr) );

                    t.Commit();
                }
            }
            catch (System.Exception ex) { ZWPrinter.Print(ex.Message); }
        }
        void SetAttribute(object sender, PointEventArgs e)
        {
            ( e.entity as BlockReference).SetAttribute( "NUMER", e.Point.Nr, e.tr);
        }

        void Move(object sender, PointEventArgs e)
        {
            JigMover mover = new JigMover( e.entity ) { Message = texts.get("IDS_PointInsert_prompt") };
            // On confirmation the dragged position is stored under the same number; on cancel the
            // just-inserted block is erased, so no unplaced point remains.
            if (mover.Evaluate())
            {
                Point position = (e.entity as BlockReference).Position.ToDTMPoint();
                position.Nr = e.Point.Nr;
                PointsRepo.Update( e.Point.Nr, position );
            }
            else e.entity.Erase();
        }
    }
}
