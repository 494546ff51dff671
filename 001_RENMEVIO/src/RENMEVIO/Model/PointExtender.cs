/*
 * Converts points both ways between the DTM model and ZwCAD geometry, mapping the model's height H
 * to Z; a point built from a Point3d gets an empty number.
 */
using System.Drawing;
using DTM.Model;
using DTM.Services;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;
using Library;
using ZwSoft.ZwCAD.Geometry;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.Colors;


namespace RENMEVIO.Model
{
    public static class PointExtender
    {
        public static Point3d ToZWPoint3d(this DTM.Model.Point px)
        {
            return new Point3d(px.X, px.Y, px.H);
        }

        public static DTM.Model.Point ToDTMPoint(this Point3d px)
        {
            return new DTM.Model.Point(px.X, px.Y, px.Z, "");
        }



    }
}
