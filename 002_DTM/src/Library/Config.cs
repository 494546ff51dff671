/*
 * Holds one named section of key/value pairs as strings and converts them when read. Set writes
 * doubles in the round-trip "R" format and other values in invariant culture. AsDouble tries
 * invariant culture first and then the current one, so "1.5" reads back, and so does "1,5" where
 * the comma is the decimal sign. Missing or unreadable keys fall back to defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Library
{
    // One [Section] of a .cfg/.mem file: key -> value, numbers kept in invariant culture (read also in the current one).
    public class Config
    {
        protected Dictionary<string, string> _cfg = new Dictionary<string, string>();

        public Config(string name) => Name = name;

        public Config(Config other)
            : this(other.Name)
        {
            // The copy gets its own dictionary, so setting keys on it leaves the original section
            // untouched.
            _cfg = new Dictionary<string, string>(other._cfg);
        }

        public string Name { get; set; }

        internal IEnumerable<KeyValuePair<string, string>> Entries => _cfg;

        public bool Has(string key) => _cfg.ContainsKey(key);

        /// <summary>
        /// A missing key gives "", which makes AsDouble return its default, AsInt return 0 and
        /// AsBool return false unless trueValue is "".
        /// </summary>
        public string AsString(string key) => _cfg.TryGetValue(key, out var value) ? value : "";

        public double AsDouble(string key, double defaultValue) =>
            double.TryParse(AsString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
            || double.TryParse(AsString(key), NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : defaultValue;

        /// <summary>
        /// Unlike AsDouble, there is no default here: a missing or unreadable value gives 0. "12.0"
        /// also gives 0, because NumberStyles.Integer allows no decimal point.
        /// </summary>
        public int AsInt(string key) => int.TryParse(AsString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;

        /// <summary>
        /// The comparison is exact and case-sensitive: with trueValue "1", a stored "1" is true,
        /// while "true" or " 1" are false.
        /// </summary>
        public bool AsBool(string key, string trueValue) => AsString(key) == trueValue;

        public Config Set(string key, object value)
        {
            // A double such as 0.1 is stored as "0.1" and reads back to the same double. A null
            // value is stored as "". Returning this lets calls be chained.
            _cfg[key] = value is double d ? d.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            return this;
        }
    }
}
