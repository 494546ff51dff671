/*
 * Formats a point as, for example, "X= 1.00 Y=2.50 H=3.00 Nr=7", with two-decimal dot notation.
 */
using DTM.Model;

namespace DTM.Services
{
    public static class PointToString
	{
		public static string ToString(Point  px) {

			 string x = (DoubleToString.ToString(px.X));
			 string y = (DoubleToString.ToString(px.Y));
			 string h = (DoubleToString.ToString(px.H));
			return "X= "+x+" Y="+y+" H="+h+" Nr="+px.Nr;
			}
	}
}
