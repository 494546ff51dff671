using System;

namespace ZWTests
{
    // Asserts of the in-CAD tests. A failed assert throws ZWAssertException saying what was expected and what came;
    // T_TestSuite reports it as the test's failure.
    public static class ZWAssert
    {
        // Declared so that ZWAssert.Equals(a, b) asserts instead of binding to object.Equals(object, object).
        // The tests pass the value they got first and the value they expect second.
        // Numbers of any type are compared as double (623 equals 623.0); anything else by object.Equals.
        public static new bool Equals(object actual, object expected)
        {
            var equal = IsNumber(actual) && IsNumber(expected)
                ? Convert.ToDouble(actual) == Convert.ToDouble(expected)
                : object.Equals(actual, expected);
            if (!equal)
                throw new ZWAssertException($"expected {Text(expected)}, actual {Text(actual)}");
            return true;
        }

        public static bool Equals(double actual, double expected, double tolerance)
        {
            if (!(Math.Abs(actual - expected) <= tolerance))
                throw new ZWAssertException($"expected {Text(expected)} ± {Text(tolerance)}, actual {Text(actual)}");
            return true;
        }

        private static bool IsNumber(object value) =>
            value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
            || value is long || value is ulong || value is float || value is double || value is decimal;

        private static string Text(object value) =>
            value is null ? "null"
            : value is string text ? $"\"{text}\""
            : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    // a failed ZWAssert
    public class ZWAssertException : Exception
    {
        public ZWAssertException(string message)
            : base(message)
        {
        }
    }
}
