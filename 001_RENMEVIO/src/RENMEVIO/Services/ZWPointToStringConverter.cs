/*
 * Formats a 3D point as X,Y,Z joined by commas, passing each coordinate through the shared number
 * formatter.
 */
using DTM.Services;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Services
{
    public class ZWPointToStringConverter
    {
        public static string ToString(Point3d px)
        {
            string x = DoubleToString.ToString(px.X);
            string y = DoubleToString.ToString(px.Y);
            string z = DoubleToString.ToString(px.Z);
            return $"{x},{y},{z}";
        }
    }
}
