/*
 * Runs the point-import command: loads the import configuration, points its drawer at the Points
 * template folder, shows the import dialog modally, then saves the dialog memory to
 * Import_dlg.mem, the file Point_cmd.Mem reads back next time. Any exception is printed to the
 * command line rather than rethrown.
 */
using System;

using ZwSoft.ZwCAD.Runtime;
using Library;
using DTM.Model;
using DTM.Services;
using DTM.UI;
using ZWLibrary;

using RENMEVIO.Model;
using RENMEVIO.ImportPoints;
using RENMEVIO.UI;

namespace RENMEVIO.Commands
{
    public class ImportPoints_cmd : Point_cmd
    {
        [CommandMethod("DTM:ImportPoints")]
        public static void Run()
        {
            ImportPoints_cmd cmd = new ImportPoints_cmd();
            if (!cmd.Initialize()) return;

            cmd.Evaluate();
        }

        protected override void Evaluate()
        {
            try
            {
                base.Evaluate();

                ImportPoints_cfg points_cfg = ImportPoints_cfg.Load(RENMEVIO_Application.AppDataPath);
                // Mem rereads the file on every access, so one instance is kept here for the
                // dialog and the later Save to share.
                var mem = Mem;

                ImportPoints_draw_cfg drwcfg = points_cfg.Drawer;
                drwcfg.TemplatesPath = RENMEVIO_Application.TemplatesPath + @"Points\";
                ZW_ImportPoints_dlg dlg = new ZW_ImportPoints_dlg(texts, points_cfg.Dialog, points_cfg.Reader, drwcfg, mem);
                dlg.ShowDialog();
                dlg.Mem();
                ImportPoints_dlg_mem.Save(mem, RENMEVIO_Application.UserAppData + "Import_dlg.mem");
                dlg.Dispose();
            }
            catch (System.Exception ex) { ZWPrinter.Print(ex.Message); }
        }
    }
}
