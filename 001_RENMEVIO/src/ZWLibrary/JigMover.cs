/*
 * Moves an entity with the cursor during an editor drag and undoes the move on cancel. Sampler
 * records each new cursor point, Update shifts the entity by the difference from the last applied
 * point, and Evaluate runs the drag and calls Reset when the result is not OK. BasePoint, Cursor
 * and _applied all start at the entity's base point, and subclasses override Update and Reset
 * while reusing Cursor and BasePoint.
 */
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace ZWLibrary
{
    // Drags an entity with the cursor (modelled on RENMEVIO.Commands.MLeaderMoveJig). The entity's base point
    // (a block reference's Position, an MText's Location, else the origin) follows the cursor.
    // Evaluate: true when the user picked the position (the entity stays there); false when cancelled (the entity goes back).
    public class JigMover : EntityJig
    {
        /// <summary>
        /// This is where the entity currently sits, and each move is relative to it: with base
        /// (0,0) and cursor samples (5,2) then (7,2), the entity is shifted by (5,2) and then by
        /// (2,0).
        /// </summary>
        private Point3d _applied;

        public JigMover(Entity entity)
            : base(entity)
        {
            BasePoint = BasePointOf(entity);
            Cursor = BasePoint;
            _applied = BasePoint;
        }

        public string Message { get; set; } = "";

        protected Point3d BasePoint { get; }

        protected Point3d Cursor { get; private set; }

        public virtual bool Evaluate()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // An entity already in the database must be open for write before the drag transforms
            // it; a new entity with a null id needs no upgrade.
            if (!Entity.ObjectId.IsNull && !Entity.IsWriteEnabled) Entity.UpgradeOpen();

            var result = ed.Drag(this);
            if (result == null)
            {
                ZWPrinter.Print(ErrorStatus.InvalidInput);
                return false;
            }
            if (result.Status == PromptStatus.OK) return true;

            Reset();
            return false;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            var result = prompts.AcquirePoint(Options);
            if (result.Status != PromptStatus.OK) return SamplerStatus.Cancel;
            // Returning NoChange for a repeated point avoids a redundant Update.
            if (Cursor.IsEqualTo(result.Value)) return SamplerStatus.NoChange;

            Cursor = result.Value;
            return SamplerStatus.OK;
        }

        protected override bool Update() => MoveTo(Cursor);

        // Puts the entity back where it was before the drag.
        protected virtual void Reset() => MoveTo(BasePoint);

        private bool MoveTo(Point3d point)
        {
            var delta = point - _applied;
            // A zero delta skips TransformBy, but _applied is still set to the point.
            if (!delta.IsZeroLength()) Entity.TransformBy(Matrix3d.Displacement(delta));
            _applied = point;
            return true;
        }

        private JigPromptPointOptions Options => new JigPromptPointOptions
        {
            BasePoint = BasePoint,
            UseBasePoint = true,
            Message = Message,
            UserInputControls = UserInputControls.GovernedByOrthoMode
                              | UserInputControls.NullResponseAccepted
                              | UserInputControls.Accept3dCoordinates
                              | UserInputControls.AnyBlankTerminatesInput
                              | UserInputControls.InitialBlankTerminatesInput
                              | UserInputControls.GovernedByUCSDetect
                              | UserInputControls.UseBasePointElevation,
        };

        private static Point3d BasePointOf(Entity entity)
        {
            switch (entity)
            {
                case BlockReference block:
                    return block.Position;
                case MText text:
                    return text.Location;
                default:
                    // For other entity types the first move shifts the entity by the cursor's own
                    // coordinates, since the base is the origin.
                    return Point3d.Origin;
            }
        }
    }
}
