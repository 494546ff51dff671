using System;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace ZWLibrary
{
    // Rotates an entity (an MText clone in Description_Rotate_cmd) around its base point (MText.Location) so that its
    // direction points at the cursor; the caller reads the MText's Rotation afterwards. Cancel restores the rotation.
    public class JigRotator : JigMover
    {
        private readonly double _start;
        private double _applied;

        public JigRotator(Entity entity)
            : base(entity)
        {
            _start = entity is MText text ? text.Rotation : 0.0;
            _applied = _start;
        }

        protected override bool Update()
        {
            var dx = Cursor.X - BasePoint.X;
            var dy = Cursor.Y - BasePoint.Y;
            if (dx * dx + dy * dy > 0.0) RotateTo(Normalized(Math.Atan2(dy, dx)));
            return true;
        }

        protected override void Reset() => RotateTo(_start);

        private void RotateTo(double angle)
        {
            if (Entity is MText text)
                text.Rotation = angle;
            else
                Entity.TransformBy(Matrix3d.Rotation(angle - _applied, Vector3d.ZAxis, BasePoint));
            _applied = angle;
        }

        private static double Normalized(double angle) => angle < 0.0 ? angle + 2.0 * Math.PI : angle;
    }
}
