/*
 * Contract for a profile element that draws itself and reports an optional bounding box.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Profile
{
    public interface IProfileItem_Drawer
    {
        void Draw();
        Extents3d? BBox { get; }
    }
}
