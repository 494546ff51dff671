/*
 * Implements the DTM:DrawCrossection command, which draws one crossection per selected crossection
 * axis from a block template and lays the results out. Initialize asks for real or ortho mode and
 * shows the configuration dialog, keeping the dialog memory in the static Mem and the chosen
 * configuration in the static _config. Evaluate then collects the marked axes, draws them in one
 * transaction, arranges them in a grid ordered by kilometrage and lets the user drag the whole set
 * into place. Both statics carry over between runs in the same session, and Mem is written to disk
 * when CommandComplete fires.
 */
using System;
using System.Linq;
using DB = ZwSoft.ZwCAD.DatabaseServices;
using ED = ZwSoft.ZwCAD.EditorInput;
using GE = ZwSoft.ZwCAD.Geometry;
using System.Collections.Generic;
using System.Windows.Forms;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

using INT = ZwSoft.ZwCAD.DatabaseServices.IntegerOptions;

using MR = ZwSoft.ZwCAD.Customization.MacroRoot;

using ZWLibrary;
using ZwSoft.ZwCAD.Colors;

using DTM.Model;
using System.Reflection.Emit;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.Internal.BoundaryRepresentation;
using RENMEVIO.Crossections;
using DTM.Services;
using RENMEVIO.Services;
using RENMEVIO.UI;
using DTM.Services.Profile;
using DTM.UI;
using ZwSoft.ZwCAD.Customization;

namespace RENMEVIO.Commands
{
    public class DrawCrossectionWithConfig_cmd : DTM_cmd_base
    {
        /// <summary>
        /// Normal draws real crossections; Ortho sets ByOrtho on every drawer created in Draw.
        /// </summary>
        public enum Mode { Normal, Ortho }
        protected Mode SelMode { get; set; }
        string normalKWord => texts.get("IDS_Crossection_Mode_Real_kword");
        string orthoKWord => texts.get("IDS_Crossection_Mode_Orto_kword");

        /// <summary>
        /// Set from the dialog in Initialize and read by Draw and Spacing; Spacing and Draw cast it
        /// to CrossectionConfig, so the dialog has to yield that type.
        /// </summary>
        protected static IProfileConfig _config { get; set; }

        /// <summary>
        /// The keyword list is the two localized keywords separated by a space, and
        /// AllowArbitraryInput lets the editor accept text that is neither of them.
        /// </summary>
        ED.PromptKeywordOptions ModeSelection_options
        {
            get
            {
                string mainText = texts.get("IDS_Crossection_Mode_prompt");
                string kw = normalKWord + " " + orthoKWord;
                string message = mainText + $" [{normalKWord}/{orthoKWord}]" + orthoKWord;

                return new ED.PromptKeywordOptions(message, kw) { AllowArbitraryInput = true };
            }
        }

        /// <summary>
        /// The constructor leaves SelMode as Normal; it becomes Ortho only if the user picks the
        /// ortho keyword in Initialize.
        /// </summary>
        [CommandMethod("DTM:DrawCrossection", CommandFlags.UsePickSet)]
        public static void Run()
        {
            DrawCrossectionWithConfig_cmd cmd = new DrawCrossectionWithConfig_cmd();

            try
            {
                if (!cmd.Initialize()) return;

                cmd.Evaluate();
            } 
            catch(UserBreakError) { }
            catch (SystemException exception)
            {
                ZWPrinter.Print(exception);
            }

        }

        private List<CrossectionDrawerByTemplate> drawers { get; set; } = new List<CrossectionDrawerByTemplate>();
        private DrawCrossectionLog log { get; set; } = new DrawCrossectionLog(new Logger_Command());
        /// <summary>
        /// Ids accepted as crossection axes by InitCrossectionAxis; each one yields one drawer in
        /// Draw, and their extents are also used by TraceAxis to locate the alignment axis.
        /// </summary>
        private DB.ObjectIdCollection Axs { get; set; } = new DB.ObjectIdCollection();
        /// <summary>
        /// Captured from the active document when the command object is created; AllignDrawn opens
        /// its transaction here.
        /// </summary>
        private DB.Database db { get; } = Application.DocumentManager.MdiActiveDocument.Database;

        /// <summary>
        /// Loaded once from Crossections.cfg in the application data folder; within this code it is
        /// used only to build DefaultMem when no saved dialog memory exists.
        /// </summary>
        protected static CrossectionConfig defaultConfig { get; set; } = new CrossectionConfigFromMem(RENMEVIO_Application.AppDataPath + "Crossections.cfg").Config as CrossectionConfig;

        protected DrawCrossectionWithConfig_cmd() : base()
        {
            // SaveMem runs only when Evaluate reaches its end, so a cancelled or failed run does
            // not overwrite the saved dialog state on disk.
            CommandComplete += SaveMem;

            SelMode = Mode.Normal;
        }


        //back-up danych wpisanych przez użytkownika
        public static Profile_dlg_mem? Mem { get; set; }

        private DTM.UI.Profile_dlg config_dlg { get; set; }

        /// <summary>
        /// The file SaveMem writes and Initialize reads while Mem is still empty.
        /// </summary>
        protected virtual string MemPath { get => RENMEVIO_Application.AppDataPath + "UI\\Crossection_dlg.mem"; }

        /// <summary>
        /// Order matters: the mode keyword is asked before the dialog, and the dialog opens with
        /// the current Mem so the user sees the last values. Any cancelled prompt or dialog returns
        /// false and the command stops without drawing.
        /// </summary>
        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;

            ED.PromptResult drawModeResult = doc.Editor.GetKeywords(ModeSelection_options);
            if (drawModeResult.Status != ED.PromptStatus.OK) return false;

            // Only switches to Ortho; any other answer leaves SelMode unchanged.
            if (drawModeResult.StringResult.Equals(orthoKWord)) SelMode = Mode.Ortho;

            // Memory is loaded from disk only on the first run in a session; later runs reuse the
            // static value from the previous run. If the file gives nothing, the defaults from
            // Crossections.cfg are used.
            if(!Mem.HasValue) Mem = new Profile_dlg_mem_Store(MemPath).FromFile();
            if (!Mem.HasValue) Mem = DefaultMem;

            config_dlg = new ZW_Crossection_dlg(Mem.Value, texts)
            {
                DefaultTemplatesPath = RENMEVIO_Application.TemplatesPath + "Crossections\\"
            };
            if (config_dlg.ShowDialog() != DialogResult.OK) return false;

            // Keeps the edited values both for the next run and for SaveMem.
            Mem = config_dlg.Mem;
            _config = config_dlg.Config;

            return true;
        }

        protected Document doc => Application.DocumentManager.MdiActiveDocument;

        public Profile_dlg_mem DefaultMem => new Profile_dlg_mem
        {
            Config = defaultConfig
        };

        /// <summary>
        /// Steps must run in this order: axes are collected before Draw uses them, AllignDrawn
        /// needs the drawers Draw created, and AskForPosition moves the already aligned set. A
        /// UserBreakError, for example from a cancelled prompt, ends the command quietly; other
        /// exceptions are printed.
        /// </summary>
        protected override void Evaluate()
        {
            try
            {
                base.Evaluate();

                InitCrossectionAxis();

                // A non-OK status skips alignment, placement and the CommandComplete save.
                if(Draw() != ErrorStatus.OK) return;

                AllignDrawn();

                AskForPosition();

                CommandComplete?.Invoke();
            }
            catch (UserBreakError) { }
            catch (System.Exception ex)
            {
                ZWPrinter.Print(ex);
            }
        }

        private void SaveMem()
        {
            new Profile_dlg_mem_Store(MemPath).Save(Mem.Value);
        }

        public System.EventHandler DrawComplete;

        public System.Action CommandComplete;

        /// <summary>
        /// Raised for each drawer whose Draw returns a non-OK status; that drawer is still kept in
        /// drawers and laid out with the others.
        /// </summary>
        public System.EventHandler<ErrorArgs> Error;

        /// <summary>
        /// Lets subscribers work inside the drawing transaction before any drawer is created.
        /// </summary>
        public System.Action<DB.Transaction> TransactionStarted;

        /// <summary>
        /// Creates one template drawer per axis inside a single transaction and commits them all
        /// together. Each drawer gets the dialog attributes recalculated against its axis, then the
        /// kilometre, base level, name and X/Y scale attributes. A drawer that is not IsInitialized
        /// afterwards is neither drawn nor added to drawers.
        /// </summary>
        private ErrorStatus Draw()
        {
            using (DB.Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                TransactionStarted?.Invoke(tr);
                IDescriptionsProvider allDescriptions = new AllDescriptions(tr);

                // Looked up once and shared by the kilometre and name attributes of every drawer;
                // the as-cast in TraceAxis yields null when the found item is not a RENMEVIO_Axis.
                IAxis axis = TraceAxis(tr);

                var conf = _config as CrossectionConfig;

                foreach (DB.ObjectId id in Axs)
                {
                    RENMEVIO_CrossectionAxis selectedCrossectionAxis = RENMEVIO_EntityFactory.Create(id, tr) as RENMEVIO_CrossectionAxis;
                    CrossectionDrawerByTemplate drawer = new CrossectionDrawerByTemplate(TemplateBlockName, log, conf, tr) { ByOrtho = SelMode == Mode.Ortho };
                    drawer.Axis = id;
                    AttributesValuesInterpreter interpreter = 
                        new AttributesValuesInterpreter(_config, new RENMEVIO_Axis(id, tr, DB.OpenMode.ForRead));

                    // Attribute values from the dialog pass through the interpreter for this axis
                    // and are then added as fixed texts.
                    foreach (var attribute in interpreter.ReCalcAttributesValues(Mem.Value.Atrybuty).Atrybuty)
                    {
                        drawer.Add(new DeAttribute(drawer, attribute.Key, new FixedText(attribute.Value), tr));
                    }
                    drawer.Add(new DeKmAttribute(drawer, axis, selectedCrossectionAxis, tr));
                    drawer.Add(new DeBaseLevelAttribute(drawer, _config.BaseLevel, tr));
                    drawer.Add(new DeCrossectionNameAttribute(drawer, axis, selectedCrossectionAxis, allDescriptions, tr));
                    drawer.Add(new DeXScaleAttribute(drawer, conf._XScaleAttribute, _config.XFactor, tr));
                    drawer.Add(new DeYScaleAttribute(drawer, conf._YScaleAttribute, _config.YFactor, tr));

                    if (drawer.IsInitialized)
                    {
                        ErrorStatus status = drawer.Draw();
                        if(status != ErrorStatus.OK) Error?.Invoke(drawer, new ErrorArgs(status));
                        drawers.Add(drawer);
                    }
                }

                tr.Commit();
            }


            return ErrorStatus.OK;
        }

        /// <summary>
        /// Uses the preselected pick set when there is one, since the command is registered with
        /// UsePickSet, and otherwise prompts. Only ids that CrossSectionAxisBuilder reports as
        /// marked are kept; with nothing selected Axs stays empty and Draw creates no drawers.
        /// </summary>
        private void InitCrossectionAxis()
        {
            DB.ObjectIdCollection selected = SSGet.GetActive();
            if (selected == null) selected = SSGet.Select(texts.get("IDS_Crossection_Draw_Select_prompt"));
            if (selected == null || selected.Count == 0) return;

            CrossSectionAxisBuilder axisBuilder = new CrossSectionAxisBuilder();

            foreach (DB.ObjectId id in selected)
            {
                if (axisBuilder.IsMarked(id))
                {
                    Axs.Add(id);
                }
            }
        }

        /// <summary>
        /// Orders drawers by the kilometrage at which each crossection axis crosses the alignment
        /// axis. With one drawer or none it returns a copy, and without an alignment axis it
        /// returns the unsorted list itself. Drawers whose crossing point cannot be found are left
        /// out of the result. Example: crossings at km 250, 100 and 175 give the order 100, 175,
        /// 250.
        /// </summary>
        private List<CrossectionDrawerByTemplate> DrawersSortedByKm(DB.Transaction tr)
        {
            if (drawers == null) return null;
            if (drawers.Count <= 1) return new List<CrossectionDrawerByTemplate>(drawers);

            // Słownik: obiekt -> km
            Dictionary<CrossectionDrawerByTemplate, double> dict = new Dictionary<CrossectionDrawerByTemplate, double>();

            // Punkty do weryfikacji km
            DTM.Model.IAxis axis = TraceAxis(tr);
            if (axis == null) return drawers;

            DTM.Services.ByAxisKilometrage kilometer = new DTM.Services.ByAxisKilometrage(axis);

            drawers.ForEach(d => { 
                DTM.Model.Point? cross = CrossectionPoint(d, tr);
                if(cross.HasValue)
                {
                    dict[d] = kilometer.GetAt(cross.Value);
                }

            });

            // Sortowanie po wartości (Value)
            return dict.OrderBy(d => d.Value)
                .Select(d => d.Key)
                .ToList();
        }

        /// <summary>
        /// Intersects the drawer's crossection axis with the alignment axis. It returns null when
        /// no alignment axis is found or when the finder gives no crossing.
        /// </summary>
        private DTM.Model.Point? CrossectionPoint(CrossectionDrawerByTemplate drawer, DB.Transaction tr)
        {
            RENMEVIO_CrossectionAxis axis = RENMEVIO_EntityFactory.Create(drawer.Axis, tr) as RENMEVIO_CrossectionAxis;
            DTM.Model.IAxis allignmentAxis = TraceAxis(tr);
            if (allignmentAxis == null) return null;

            CrossectionFinder crossFinder = new CrossectionFinder(allignmentAxis, axis);

            return crossFinder.Crossection;
        }

        /// <summary>
        /// Searches inside the geometric extents of Axs, and each call repeats the search.
        /// </summary>
        private IAxis TraceAxis(DB.Transaction tr)
        {
            // wyznaczenie osi przez którą przechodzą przekroje
            return new AxisFinderInBBox(Axs.GeometricExtents(), tr).Item as RENMEVIO_Axis;
        }

        /// <summary>
        /// Comes from the dialog memory, so Mem must be set before Draw runs.
        /// </summary>
        public string TemplateBlockName => Mem.Value.TemplateName;

        /// <summary>
        /// The grid step is the largest width and height over all drawn profiles plus the
        /// configured gaps. Example: widths 100 and 120 with CrossectionsXSpace 20 give stepX 140.
        /// </summary>
        private (double X, double Y) Spacing()
        {
            double maxWidth = 0;
            double maxHeight = 0;

            // collect extents
            var extentsList = new List<DB.Extents3d>(drawers.Count);
            foreach (var d in drawers)
            {
                var e = d.ProfileReference.Entity.GeomExtents;
                extentsList.Add(e);

                maxWidth = Math.Max(maxWidth, e.MaxPoint.X - e.MinPoint.X);
                maxHeight = Math.Max(maxHeight, e.MaxPoint.Y - e.MinPoint.Y);
            }

            // dodatkowy odstęp między siatkami
            double stepX = maxWidth + ((CrossectionConfig)_config).CrossectionsXSpace;
            double stepY = maxHeight + ((CrossectionConfig)_config).CrossectionsYSpace;

            return (stepX, stepY);
        }

        /// <summary>
        /// Lays the sorted profiles out in a near-square grid anchored at the lower-left corner of
        /// the first one, filling each column top to bottom. Each profile is moved so its
        /// lower-left corner lands on its cell. Example: 5 drawers give rows = floor(sqrt(5)) = 2
        /// and cols = 3, so i = 0..4 go to (col,row) (0,0), (0,1), (1,0), (1,1), (2,0).
        /// </summary>
        private void AllignDrawn()
        {
            if (drawers == null || drawers.Count <= 1) return;

            using (DB.Transaction tr = db.TransactionManager.StartTransaction())
            {
                // sort first
                List<CrossectionDrawerByTemplate> sortedDrawers = DrawersSortedByKm(tr);

                // grid dimensions (near-square)
                int rows = (int)Math.Floor(Math.Sqrt(sortedDrawers.Count));
                if (rows == 0) rows = 1;
                int cols = (int)Math.Ceiling((double)sortedDrawers.Count / rows);

                // cache extents and spacing
                List<DB.Extents3d> initialExtents = new List<DB.Extents3d>(sortedDrawers.Count);
                sortedDrawers.ForEach(drawer => {
                    initialExtents.Add(drawer.ProfileReference.Entity.GeomExtents);
                });
                var firstMin = initialExtents[0].MinPoint;
                var (stepX, stepY) = Spacing();

                // alignment
                for (int i = 0; i < sortedDrawers.Count; i++)
                {
                    var drawer = sortedDrawers[i];

                    int col = i / rows;
                    int row = i % rows;

                    // Y decreases with row, so each later row sits one stepY below the first.
                    var target = new GE.Point3d(
                        firstMin.X + col * stepX,
                        firstMin.Y - row * stepY,
                        firstMin.Z
                    );

                    var source = initialExtents[i].MinPoint;
                    var delta = target - source;

                    // open full entity (no temporary transforms needed)
                    var ent = tr.GetObject(drawer.ProfileReference.ObjectId, DB.OpenMode.ForWrite) as DB.Entity;
                    if (ent != null)
                        ent.TransformBy(GE.Matrix3d.Displacement(delta));
                }

                tr.Commit();
            }
        }

        /// <summary>
        /// Groups all profile references into a temporary block and lets the user drag a reference
        /// to it with a jig. The real entities are then moved by the chosen position. Because the
        /// reference starts at the origin, its final position vector equals the needed offset. A
        /// cancelled jig leaves the entities where AllignDrawn put them.
        /// </summary>
        private void AskForPosition()
        {  
            if (drawers.Count == 0) return;

            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;

            DB.BlockTableRecord blockDef;

            using (var tr = db.TransactionManager.StartTransaction())
            {
                // Create a temporary block definition that contains all drawer entities
                blockDef = BlockFactory.CreatePseudoAnonymous("DrawCrossection_", tr);

                var ids = new DB.ObjectIdCollection();
                foreach (var drawer in drawers)
                    ids.Add(drawer.ProfileReference.ObjectId);
                new BlockDef(blockDef.ObjectId).Insert(ids, tr);

                tr.Commit();
            }

            //Insert a BlockReference that references the block definition above
            DB.BlockReference blockRef = new DB.BlockReference(GE.Point3d.Origin, blockDef.ObjectId);
            blockRef.SetDatabaseDefaults();

            //Let the user drag the block to its final position
            var jig = new JigMover(blockRef) { Message = texts.get("IDS_Crossection_Draw_position_prompt") };
            if (jig.Evaluate() == true) //Position selected
            {
                // Get the jigged position
                GE.Vector3d offset = blockRef.Position.GetAsVector();

                //Move the real entities to the final position
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var allIds = new DB.ObjectIdCollection();
                    foreach (var drawer in drawers)
                        allIds.Add(drawer.ProfileReference.ObjectId);
                    Entities entities = new Entities(allIds);
                    entities.TransformBy(GE.Matrix3d.Displacement(offset), tr);

                    tr.Commit();
                }
            }
        }
    }
}
