/*
 * The DTM:DrawProfile command draws a profile along a selected axis from a template. Initialize
 * checks the license, loads the dialog memory from file or from defaults, shows the settings
 * dialog and requires an axis handle. Evaluate then draws inside one transaction and lets the user
 * place the result with a jig. CommandComplete runs after each attempt to save the memory and
 * unhighlight the axis and edges.
 */
namespace RENMEVIO.Commands
{
    public class DrawProfile_cmd : DTM_cmd_base
    {
        public System.Action<ZwSoft.ZwCAD.DatabaseServices.Transaction> TransactionStarted;
        public System.EventHandler<ZWLibrary.ErrorArgs> Error;

        public System.Action CommandComplete;

        RENMEVIO.Profile.ProfileDrawer drawer { get; set; }

        /// <summary>
        /// Mem is static, so settings carry over between runs in the same session, and the file is
        /// read only while Mem is empty.
        /// </summary>
        public static DTM.Services.Profile.Profile_dlg_mem? Mem { get; set; }

        RENMEVIO.UI.DTM_CurveSelector_base CurveSelector = new RENMEVIO.UI.DTM_ProfileCurveSelector();

        [ZwSoft.ZwCAD.Runtime.CommandMethod("DTM:DrawProfile")]
        public static void Run()
        {
            var cmd = new DrawProfile_cmd();

            try
            {
                // Evaluate runs only if Initialize succeeds. A user break ends the command
                // silently, and other system exceptions are printed.
                if (cmd.Initialize()) cmd.Evaluate();
            }
            catch (ZWLibrary.UserBreakError) { }
            catch (System.SystemException e)
            {
                ZWLibrary.ZWPrinter.Print(e);
            }

            // This is reached after normal completion, after a user break, and after a printed
            // SystemException.
            cmd.CommandComplete?.Invoke();
        }

        private DrawProfile_cmd()
        {
            CommandComplete += SaveMem;
            CommandComplete += CleanUp;
        }

        void SaveMem()
        {
            // When there is no memory, nothing is written.
            if (!Mem.HasValue) return;

            new DTM.Services.Profile.Profile_dlg_mem_Store(MemPath).Save(Mem.Value);
        }

        void UnHighLight()
        {
            // drawer stays null when drawing never started, so there is nothing to unhighlight.
            if (drawer is null) return;

            using (var tr = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                if (drawer.Axis.IsValid) (tr.GetObject(drawer.Axis, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite) as ZwSoft.ZwCAD.DatabaseServices.Entity).Unhighlight();

                foreach (var edge in drawer.Edges)
                {
                    // Null edge ids are skipped, as is an invalid axis id above.
                    if (edge.IsNull) continue;

                    (tr.GetObject(edge, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite) as ZwSoft.ZwCAD.DatabaseServices.Entity).Unhighlight();
                }

                tr.Commit();
            }
        }

        DTM.UI.Profile_dlg config_dlg { get; set; }
        protected virtual string MemPath => RENMEVIO_Application.AppDataPath + @"UI\Profile_dlg.mem";

        void CleanUp() => UnHighLight();

        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;

            // The file is read only when the static Mem is empty. If the file yields nothing,
            // defaults built from Profile.cfg are used.
            if (!Mem.HasValue) Mem = new DTM.Services.Profile.Profile_dlg_mem_Store(MemPath).FromFile();
            if (!Mem.HasValue) Mem = DefaultMem;

            config_dlg = new RENMEVIO.UI.ZW_Profile_dlg(Mem.Value, texts, texts.get("IDS_Profile_dlg_Attributes_Label"))
            {
                DefaultTemplatesPath = RENMEVIO_Application.TemplatesPath + @"Profile\",
                DefaultAttributesMemPath = RENMEVIO_Application.AppDataPath + @"DaneLokalizacyjne\",
            };

            if (config_dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;

            // Mem is replaced right after OK. Because SaveMem runs on CommandComplete, the dialog
            // settings are saved even if the axis checks below fail.
            Mem = config_dlg.Mem;

            // Each failed check ends the command without a message.
            if (config_dlg.ProfilItems is null) return false;
            if (!(config_dlg.ProfilItems.Axis is DTM.Model.ProfileItem)) return false;
            if ((config_dlg.ProfilItems.Axis as DTM.Model.ProfileItem).Item is null) return false;

            if (SelectedAxis.IsNull) return false;

            return true;
        }

        public DTM.Services.Profile.Profile_dlg_mem DefaultMem => new DTM.Services.Profile.Profile_dlg_mem()
        {
            Config = new DTM.Services.ProfilConfigFromMem(RENMEVIO_Application.AppDataPath + "Profile.cfg").Config,
        };

        ZwSoft.ZwCAD.DatabaseServices.ObjectId SelectedAxis
        {
            get
            {

                var axisItem = config_dlg.ProfilItems.Axis as DTM.Model.ProfileItem;
                if (axisItem.Item is null) return ZwSoft.ZwCAD.DatabaseServices.ObjectId.Null;

                // The item is read as a list of handle strings, and only the first handle is used.
                var axisHandles = axisItem.Item as System.Collections.Generic.List<object>;
                if (axisHandles.Count == 0) return ZwSoft.ZwCAD.DatabaseServices.ObjectId.Null;

                return new ZWLibrary.ZWObjectId((string)axisHandles[0]).Id;
            }
        }

        protected override void Evaluate()
        {
            try
            {
                base.Evaluate();

                DrawProfile();
            }
            catch (ZWLibrary.UserBreakError)
            { }
            catch (System.Exception e) { ZWLibrary.ZWPrinter.Print(e); }
        }

        ZwSoft.ZwCAD.Runtime.ErrorStatus DrawProfile()
        {
            using (ZwSoft.ZwCAD.DatabaseServices.Transaction tr = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // Subscribers receive the transaction before any drawing happens.
                TransactionStarted?.Invoke(tr);

                drawer = new RENMEVIO.Profile.ProfileDrawerByTemplate(
                Mem.Value.TemplateName,
                new DTM.Profile.DrawProfileLog(new ZWLibrary.Logger_Command()),
                Mem.Value.Config,
                tr)
                {
                    ProfilItems = Mem.Value.ProfilItems,
                    Atrybuty = Mem.Value.Atrybuty,
                };

                // Descriptions come from the axis chosen in the dialog, through SelectedAxis.
                drawer.Descriptions = new RENMEVIO.Model.OnAxisDescriptions(SelectedAxis, tr);

                // The drawer calls AskForPosition once the profile is drawn, inside this same
                // transaction.
                drawer.ProfileDrawn += AskForPosition;

                var result = drawer.Draw();

                // A drawing error is reported to Error subscribers, but the transaction is still
                // committed and the method still returns OK.
                if (result != ZwSoft.ZwCAD.Runtime.ErrorStatus.OK) Error?.Invoke(drawer, new ZWLibrary.ErrorArgs(result));

                tr.Commit();
            }

            return ZwSoft.ZwCAD.Runtime.ErrorStatus.OK;
        }

        void AskForPosition(ZwSoft.ZwCAD.DatabaseServices.Entity e)
        {
            var cmd = new ZWLibrary.JigMover(e)
            {
                Message = texts.get("IDS_Profile_Position_prompt"),
            };

            // If the jig is cancelled, the drawn profile reference entity is erased.
            if (!cmd.Evaluate()) drawer.ProfileReference.Entity.Erase();
        }
    }
}
