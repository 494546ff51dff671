// Stand-in for ZWCAD: the graphics interface (ZwSoft.ZwCAD.GraphicsInterface); the host has no screen, one pixel per drawing unit.
using ZwSoft.ZwCAD.Geometry;

namespace ZwSoft.ZwCAD.GraphicsInterface
{
    public class Viewport
    {
        internal Viewport()
        {
        }

        public Point2d GetNumPixelsInUnitSquare(Point3d point) => new Point2d(1, 1);
    }

    public class ViewportDraw
    {
        internal ViewportDraw()
        {
        }

        public Viewport Viewport { get; } = new Viewport();
    }
}
