/*
 * Rounds a distance and writes it as thousands, a plus sign and three padded digits: 12345.6
 * becomes 12+346, 42 becomes 0+042, and -1500 becomes -1+500.
 */
using System;

namespace RENMEVIO.Services
{
    public static class KM_Format
    {
        public static string AsString(double dist)
        {
            double x = Math.Round(dist, MidpointRounding.AwayFromZero);
            var s = Math.Abs(x).ToString().PadLeft(3, '0');
            var s1 = s.Substring(s.Length - 3);
            return (x < 0 ? "-" : "") + (s.Length > 3 ? s.Substring(0, s.Length - 3) : "0") + "+" + s1;
        }
    }
}
