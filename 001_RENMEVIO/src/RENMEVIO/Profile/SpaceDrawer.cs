/*
 * Reserves an empty vertical gap of a given height in a layout of profile items without drawing
 * anything. Its box runs from the origin to (0, space, 0), a zero-width strip, and TransformBy
 * moves both corners so the gap follows the layout; the legend members are empty.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Profile
{
    public class SpaceDrawer : ProfileItem_Drawer_base, ILegend_item_base
    {
        Point3d min, max;
        public List<Entity> LegendItems { get; set; } = new List<Entity>();

        /// <summary>
        /// Nulls go to every base argument, since nothing is drawn or logged.
        /// </summary>
        public SpaceDrawer(double space) : base(null, null, null, null)
        {
            min = Point3d.Origin;
            max = new Point3d(0, space, 0);
        }

        public override Extents3d? BBox
        {
            get
            {
                return new Extents3d(min,max);
            }
        }

        public override void Draw()
        {
            return;
        }

        public override void TransformBy(Matrix3d matrix)
        {
            min = min.TransformBy(matrix);
            max = max.TransformBy(matrix);
        }
        public void drawLegend()
        {
            return;
        }
        public void TransformLegend(Matrix3d matrix)
        {
            return;
        }
        public Extents3d? LegendBBox
        {
            get
            {
                return null;
            }
        }


    }
}
