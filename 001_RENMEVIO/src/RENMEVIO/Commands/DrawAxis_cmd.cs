/*
 * The DTM:Axis command draws a profile axis as a 3D polyline. After the license check, it runs the
 * inherited point loop with an AxisBuilder. On completion it moves the axis to the layer named in
 * the ProfileAxis config. It also adds a start-kilometre keyword that runs a BaseKmMarker on the
 * current axis.
 */
namespace RENMEVIO.Commands
{
    public class DrawAxis_cmd : DrawCurve_cmd_base
    {
        [ZwSoft.ZwCAD.Runtime.CommandMethod("DTM:Axis")]
        public static void Run()
        {
            var cmd = new DrawAxis_cmd();

            if (!cmd.Initialize()) return;

            cmd.Evaluate();
        }

        /// <summary>
        /// Axis.cfg is loaded each time a command instance is created.
        /// </summary>
        DTM.Model.AxisConfigs AxisConfigs { get; set; } = DTM.Model.AxisConfigs.Load(RENMEVIO_Application.AppDataPath + "Axis.cfg");

        protected DrawAxis_cmd() : base()
        {
            builder = new RENMEVIO.Services.AxisBuilder();

            EditComplete += SetAxisLayer;
        }

        protected virtual Library.Config config => AxisConfigs.Config("ProfileAxis");

        protected override string LayerName => config.AsString("Layer");

        protected override void OnKWordSelected(string e)
        {
            base.OnKWordSelected(e);

            // The base handler runs first. Besides the localized start-kilometre keyword, "KI" is
            // also accepted.
            if (new System.Collections.Generic.List<string> { startKMKWord.ToUpper(), "KI" }.Contains(e))
            {
                AskForBaseKm();
            }
        }

        private void AskForBaseKm()
        {
            var cmd = new BaseKmMarker(Axis, texts);
            cmd.Evaluate();

            // An axis coming back from the marker is adopted only when no axis exists yet.
            if (Axis is null && cmd is not null)
            {
                Axis = cmd.Axis;
            }
        }

        string startKMKWord => texts.get("IDS_BaseKm_KWord");

        protected override ZwSoft.ZwCAD.EditorInput.PromptPointOptions pxOpts
        {
            get
            {
                var opts = base.pxOpts;
                // This keyword is appended after the base number and undo keywords.
                opts.Keywords.Add(startKMKWord, startKMKWord);

                return opts;
            }
        }

    }
}
