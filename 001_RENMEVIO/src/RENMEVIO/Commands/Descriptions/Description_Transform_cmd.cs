/*
 * Moves the texts of several descriptions together by dragging. The user picks multileaders and a
 * base point. JoinItemsAsBlock then copies them into a new block definition and inserts one
 * reference at the origin, keeping its id in _block. During the drag, MLeaderMoveJig moves the
 * copies' texts step by step as a preview. When the drag is accepted, the total offset goes to
 * DescriptionTextMover, which applies it to the real descriptions.
 */
using System.Linq;
using DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using RENMEVIO.Commands.SubCommands;
using RENMEVIO.Model;
using RENMEVIO.Services.Descriptions;
using ZWLibrary;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.Commands
{
    public class Description_Transform_cmd :
        DTM_Item_base_cmd
    {
        /// <summary>
        /// Held as the interface and read through TransformUpdater, which casts it back to
        /// DescriptionTextMover.
        /// </summary>
        private IDescriptionUpdater Updater;

        #region Life cycle
        [CommandMethod("DTM:MoveMany")]
        public static void Run()
        {
            var cmd = new Description_Transform_cmd();
            if (!cmd.Initialize()) return;
            cmd.Evaluate();
        }

        private LetUserSelectManyDescriptions DescriptionsToFormatSelector { get; }

        private PointSelector BasePoint { get; }

        /// <summary>
        /// Both come from the document that is active when the command object is built.
        /// </summary>
        ZwSoft.ZwCAD.DatabaseServices.Database db { get; } 
            = Application.DocumentManager.MdiActiveDocument.Database;

        Editor ed { get;} 
            = Application.DocumentManager.MdiActiveDocument.Editor;

        private Description_Transform_cmd()
            : base()
        {
            
            this.DescriptionsToFormatSelector =
                new LetUserSelectManyDescriptions(
                    texts.get("IDS_Descriptions_MoveMany_Select_prompt"),
                    texts.get("IDS_Descriptions_Align_InvalidSelection_prompt"));

            this.BasePoint = new PointSelector(
                texts.get("IDS_Descriptions_MoveMany_Start_prompt"));

            this.Updater = new DescriptionTextMover();
            

        }

        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;
            return true;
        }

        #endregion

        #region workflow

        /// <summary>
        /// Each step returns early on cancel, so the block is built only after both the selection
        /// and the base point succeed.
        /// </summary>
        protected override void Evaluate()
        {
            if (!this.DescriptionsToFormatSelector.Select()) return;

            if (this.BasePoint.Evaluate() != ErrorStatus.OK) return;

            this.JoinItemsAsBlock();


            // This transaction stays open for the whole drag, so the jig's own transactions are
            // nested inside it.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                this.TransformUpdater.Items = this.DescriptionsToFormatSelector.Items;
                var blref = tr.GetObject(this._block, OpenMode.ForWrite) as BlockReference;
                // The current UCS matrix converts the picked point to world coordinates, the space
                // in which the jig samples its points.
                var current = this.BasePoint.Selected.TransformBy(ed.CurrentUserCoordinateSystem);
                MLeaderMoveJig jig = new MLeaderMoveJig(blref, current);
                jig.Message = texts.get("IDS_Descriptions_MoveMany_Target_prompt");
                var result = jig.Evaluate();
                if (result)
                {
                    this.TransformUpdater.Transaction = tr;
                    // Displacement is the whole drag from the base point to the final point,
                    // because the preview moved only the copies.
                    this.TransformUpdater.Displacement = jig.Displacement;
                    this.TransformUpdater.Update();
                }

                //clear
                blref.Erase();
                // The reference is erased whether or not the drag was accepted, and the commit
                // keeps that erase even on cancel.
                this._block = ObjectId.Null;

                tr.Commit();
            }
            
        }

        private DescriptionTextMover TransformUpdater
        {
            get { return this.Updater as DescriptionTextMover; }
        }

        /// <summary>
        /// Copies use an identity transform, so the originals stay untouched while dragging.
        /// Inserting at the origin with no scale or rotation makes block coordinates match world
        /// ones.
        /// </summary>
        private void JoinItemsAsBlock()
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                this.Def = BlockFactory.CreatePseudoAnonymous("DTM", tr);
                foreach (var item in this.DescriptionsToFormatSelector.Items)
                {
                    var source = (item as RENMEVIO_Description).entity as MLeader;
                    var clone = source.GetTransformedCopy(Matrix3d.Identity) as MLeader;
                    this.Def.AppendEntity(clone);
                    tr.AddNewlyCreatedDBObject(clone, true);
                }

                BlockReference blref = new BlockReference(Point3d.Origin, this.Def.ObjectId);
                
                (tr.GetObject(this.Space, OpenMode.ForWrite) as BlockTableRecord)
                    .AppendEntity(blref);
                tr.AddNewlyCreatedDBObject(blref, true);

                this._block = blref.ObjectId;

                tr.Commit();
            }
        }

        BlockTableRecord Def { get; set; }

        ObjectId _block { get; set; }

        public ObjectId Space
        {
            get
            {
                return Blocks.ActiveSpace();
            }
        }
        #endregion
    }

    /// <summary>
    /// Drags a block reference of multileader copies by moving the copies' texts inside its
    /// definition, not by moving the reference itself.
    /// </summary>
    class MLeaderMoveJig : EntityJig
    {
        protected Point3d m_tempPoint;
        /// <summary>
        /// Point up to which the copies have already been moved. Update moves them only by the
        /// difference from here.
        /// </summary>
        protected Point3d m_appliedPoint;

        protected Point3d BasePoint { get; }
        public double Angle {  get; set; }

        protected static Matrix3d ucs { get; set; }

        Database db 
            = ZwSoft.ZwCAD
            .ApplicationServices.Core.Application
            .DocumentManager
            .MdiActiveDocument
            .Database;

        public string Message { get; set; } = "";

        public MLeaderMoveJig(Entity ent, Point3d p0)
            : base(ent)
        {
            this.BasePoint = p0;
            this.m_tempPoint = p0;
            this.m_appliedPoint = p0;
        }

        public Vector3d Displacement
        {
            // Total drag from the base point. Example: base (0,0,0) and a last sample of (7,2,0)
            // give (7,2,0), however many updates ran.
            get { return this.m_tempPoint - this.BasePoint; }
        }

        public virtual bool Evaluate()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ucs = ed.CurrentUserCoordinateSystem;
            PromptResult pr = ed.Drag(this);
            // A null prompt result is reported as invalid input. Only an OK status counts as
            // accepted.
            if (pr == null)
            {
                ZWPrinter.Print(ErrorStatus.InvalidInput);
                return false;
            }
            return pr.Status == PromptStatus.OK;

        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            var res = prompts.AcquirePoint(this.options);

            if (res.Status != PromptStatus.OK) return SamplerStatus.Cancel;

            // Returning NoChange for a repeated point skips Update and the redraw.
            if (this.m_tempPoint.IsEqualTo(res.Value))
                return SamplerStatus.NoChange;

            this.m_tempPoint = res.Value;

            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            BlockReference blref = base.Entity as BlockReference;
            if (blref == null) return false;

            // Only the step since the last applied point is used. Example: with base (0,0) and
            // samples (5,0) then (7,0), the copies move by 5, then by 2.
            Vector3d deltavc = this.m_tempPoint - this.m_appliedPoint;
            if (deltavc.IsZeroLength()) return true;
            // The inverse of the reference transform converts the world step into block
            // coordinates, where the copies live.
            Vector3d delta = deltavc
                .TransformBy(blref.BlockTransform.Inverse());

            using (var tr = this.db.TransactionManager.StartTransaction())
            {
                var mleaderClass = RXObject.GetClass(typeof(MLeader));
                var source = tr.GetObject(blref.BlockTableRecord,
                    OpenMode.ForRead) as BlockTableRecord;
                DescriptionTextMover mover = new DescriptionTextMover();
                mover.Displacement = delta;
                foreach (var id in source)
                {
                    // Entities in the definition other than multileaders are skipped.
                    if (id.ObjectClass != mleaderClass) continue;
                    var item = tr.GetObject(id, OpenMode.ForWrite) as MLeader;
                    mover.Update(item);
                }

                tr.Commit();
            }

            this.m_appliedPoint = this.m_tempPoint;

            return true;
        }

        public Entity GetEntity()
        {
            return base.Entity;
        }

        public virtual JigPromptPointOptions options
        {
            get
            {
                var res = new JigPromptPointOptions();
                res.BasePoint = this.BasePoint;
                res.UseBasePoint = true;
                res.Message = this.Message;
                res.UserInputControls = UserInputControls.GovernedByOrthoMode
                                    | UserInputControls.NullResponseAccepted
                                    | UserInputControls.Accept3dCoordinates
                                    | UserInputControls.AnyBlankTerminatesInput
                                    | UserInputControls.InitialBlankTerminatesInput
                                    | UserInputControls.GovernedByUCSDetect
                                    | UserInputControls.UseBasePointElevation;
                return res;
            }
        }
    }

}
