/*
 * Converts doubles to and from dot-decimal text. ToString writes two decimals, so 123.456 gives
 * "123.46"; FromString also accepts a comma as the decimal mark and returns NaN on failure.
 */
using System;
using System.Globalization;

namespace DTM.Services
{
	public static class DoubleToString
	{
		public static NumberFormatInfo format =  new NumberFormatInfo() { NumberDecimalSeparator=".",NumberDecimalDigits=2 };

		public static string ToString(double v) {

			return v.ToString("F", format);
		  
		}


		public static double FromString(this string txt)
		{
			txt=txt.Replace(',', '.');
			double res = double.NaN;
			var done = double.TryParse(txt,NumberStyles.Number, format, out res);
			return done ? res : double.NaN;
		}
	}

}
