using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace ZWLibrary
{
    // Adds new entities to a drawing: appended to an owner (the current space unless given) and to the transaction.
    public static class ZWDrawer
    {
        public static ErrorStatus Add(Entity e, Transaction tr) =>
            Add(e, tr, (BlockTableRecord)tr.GetObject(HostApplicationServices.WorkingDatabase.CurrentSpaceId, OpenMode.ForWrite));

        public static ErrorStatus Add(Entity e, Transaction tr, BlockTableRecord owner)
        {
            if (e == null || owner == null)
                return ErrorStatus.InvalidInput;
            try
            {
                if (!owner.IsWriteEnabled)
                    owner.UpgradeOpen();
                owner.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, true);
                return ErrorStatus.OK;
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception exception)
            {
                return exception.ErrorStatus;
            }
        }

        // a 2D polyline through the points, added to owner; pl receives it
        public static ErrorStatus AddPolyline(List<Point2d> pts, Transaction tr, ref Polyline pl, BlockTableRecord owner)
        {
            pl = new Polyline();
            for (var i = 0; i < pts.Count; i++)
                pl.AddVertexAt(i, pts[i], 0, 0, 0);
            return Add(pl, tr, owner);
        }

        // the same in plan: the points' Z is dropped
        public static ErrorStatus AddPolyline(List<Point3d> pts, Transaction tr, ref Polyline pl, BlockTableRecord owner) =>
            AddPolyline(pts.Select(p => new Point2d(p.X, p.Y)).ToList(), tr, ref pl, owner);

        // a 2D line from a to b as a polyline of 2 vertices
        public static ErrorStatus AddPolyline(Point2d a, Point2d b, Transaction tr, out Polyline pl, BlockTableRecord owner)
        {
            pl = null;
            return AddPolyline(new List<Point2d> { a, b }, tr, ref pl, owner);
        }
    }
}
