/*
 * Loads named Config sections from a file and looks them up by name, ignoring letter case.
 */
using Library;
using System;
using System.Collections.Generic;

namespace DTM.Model
{
    public class AxisConfigs
    {
        private Dictionary<string, Config> configs { get; set; } = new Dictionary<string, Config>();

        public static AxisConfigs Load(string path)
        {
            var reader = new Config_Reader(path);
            var configs = reader.Configs;

            AxisConfigs result = new AxisConfigs();
            configs.ForEach(c =>
            {
                // Sections are keyed by Name, and Dictionary.Add throws if two sections share a
                // name.
                result.configs.Add(c.Name, c);
            });

            return result;
        }

        public Config Config(string kind)
        {
            // Upper-cased names are compared one by one. Null is returned when no section matches
            // kind.
            foreach (var key in configs.Keys)
            {
                if (key.ToUpper() == kind.ToUpper()) return configs[key];
            }
            return null;
        }
    }
}
