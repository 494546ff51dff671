/*
 * Toggles the on/off state of a layer whose name the user types; a name not found in the layer
 * table leaves the drawing unchanged.
 */
using System;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

using Library;
using ZWLibrary;

namespace RENMEVIO.Commands
{
    class Visibility_cmd : DTM_Item_base_cmd
    {
        [CommandMethod("DTM:Visibility")]
        public static void Run()
        {
            Visibility_cmd cmd = new Visibility_cmd();
            if (!cmd.Initialize()) return;

            cmd.Evaluate();
        }

        protected override void Evaluate()
        {
            base.Evaluate();

            PromptStringOptions pso = new PromptStringOptions(texts.get("IDS_Visibility_Layer_prompt")) { AllowSpaces = true };
            PromptResult pr = doc.Editor.GetString(pso);
            // Returns before the transaction is started, so a cancelled prompt leaves nothing to
            // close.
            if (pr.Status != PromptStatus.OK) return;

            string layername = pr.StringResult;
            _tr.StartTransaction();
            try
            {
                Database db = HostApplicationServices.WorkingDatabase;
                LayerTable lt = _tr.Tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                if ( lt.Has(layername) )
                {
                    LayerTableRecord ltr = _tr.Tr.GetObject(lt[layername], OpenMode.ForWrite) as LayerTableRecord;
                    ltr.IsOff = ! ltr.IsOff;
                }
            }
            catch (System.Exception ex) { ZWPrinter.Print(ex.Message); }
            // Commit sits outside the try, so the transaction is closed even after an exception
            // has been printed.
            _tr.CommitTransaction();
        }
    }
}
