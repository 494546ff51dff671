/*
 * Converts map scales between "n:d" text and numbers. ToScaleFactor gives n/d, so "1:200" gives
 * 0.005 and malformed text gives 0. ScaleDenominator gives the integer d, or 1 if malformed.
 * ScaleToText rounds 1/scale to a whole denominator, so 0.005 gives "1:200".
 */
using System;
namespace DTM.Services {
    public class ScaleConverter
    {
		// 1:200 -> .005
		public static double ToScaleFactor(string scale) {
			var splitted = scale.Split(new char[] { ':' });
			if (splitted.Length != 2)
				return 0.0;
			double n;
			double d;
			if (double.TryParse(splitted[0], out n) && double.TryParse(splitted[1], out d))
				return n / d;
			return 0.0;
		}	// end ToScaleFactor

		public static int ScaleDenominator(string scale) {
			var splitted = scale.Split(new char[] { ':' });
			if (splitted.Length != 2) return 1;
			int d;
			if(int.TryParse(splitted[1], out d))
				return d;
			return 1;
		}

		public static string ScaleToText(double scale) {
			long nearest = 1;
			long r = ((long)Math.Round(1.0/scale/nearest)) * nearest;
			return string.Format("1:{0}", r);
		}
	}	// end class ScaleConverter

}	// end namespace DTM.Services
