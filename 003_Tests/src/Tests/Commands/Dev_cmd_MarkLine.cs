/*
 * Marks user-selected entities as horizontal cross-section lines: the axis prompt is replaced by a
 * selection set, then within one transaction each entity is opened for write and passed to the
 * inherited Mark handler with a horizontal line builder. HLineBuilder and TextFormatBuilder differ
 * only in the tag they report.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using RENMEVIO.Commands;
using RENMEVIO.Model;
using RENMEVIO.Services;
using RENMEVIO.UI;
using ZWLibrary;


namespace RENMEVIO_Tests.Commands
{
    public class Dev_cmd_MarkLine : DrawCurve_cmd_base
    {
        [CommandMethod("DTM:dev_markLine")]
        public static void Run()
        {
            var command = new Dev_cmd_MarkLine();
            command.Evaluate();
        }

        private Dev_cmd_MarkLine() { }
        protected override ZwSoft.ZwCAD.EditorInput.PromptEntityOptions axisSelectionOptions
        {
            get => new ZwSoft.ZwCAD.EditorInput.PromptEntityOptions("Wybierz linie");
        }

        protected override string LayerName { get => "0"; }

        /// <summary>
        /// Filled by AskForAxis and read by Evaluate, so AskForAxis must run first.
        /// </summary>
        ObjectIdCollection items;

        protected override void AskForAxis()
        {
            items = SSGet.Select("Wybierz linie");
        }

        protected override void Evaluate()
        {
            AskForAxis();
            _tr.StartTransaction();

            // Set before the loop so every Mark call uses the horizontal line builder.
            builder = new CrossectionHorizontalLineBuilder();
            foreach (ObjectId item in items)
            {
                var ent = _tr.Tr.GetObject(item, OpenMode.ForWrite) as Entity;
                var tr = _tr.Tr;
                // The transaction is copied to a local because EntityEventArgs takes it by ref,
                // which a property cannot supply.
                Mark(this, new EntityEventArgs(ent, ref tr));
            }
            _tr.CommitTransaction();
        }
    }

    public class HLineBuilder : DTM_Item_builder
    {
        public static string TAG = "RENMEVIO_CrossectionVerticalLine";
        protected override string ItemTag() => TAG;
    }

    public class TextFormatBuilder : DTM_Item_builder
    {
        public static string TAG = "RENMEVIO_profile_Format";
        protected override string ItemTag() => TAG;
    }



}
