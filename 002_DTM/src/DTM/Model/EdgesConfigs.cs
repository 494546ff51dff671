/*
 * Reads named Config sections from a file using "=" as the separator and keys them by section
 * name. Lookups go by name, by the "Keyword" value or by the "Layer" value. Name and layer lookups
 * compare in upper case, so case is ignored; keyword lookup is exact. Each lookup returns the
 * first match in dictionary order, or null when nothing matches.
 */
using Library;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DTM.Model
{
    public class EdgesConfigs
    {
        private Dictionary<string, Config> configs
        {
            get;
            set;
        } = new Dictionary<string, Config>();
        public string Kwords(string separator)
        {
            // Returns early when no sections are loaded; joining an empty keyword list would also
            // give "".
            if(configs == null || configs.Count == 0)
            {
                return "";
            }
            // For example, keywords "A", "" and "B" with separator "," give "A,B", because empty
            // keywords are dropped.
            return string.Join(separator, KWords);
        }
        private List<string> KWords
        {
            get
            {
                List<string> kwords = new List<string>();
                foreach (var kv in configs)
                {
                    string kword = kv.Value.AsString("Keyword");
                    if (!string.IsNullOrEmpty(kword))
                    {
                        kwords.Add(kword);
                    }
                }
                return kwords;
            }
        }
        public static EdgesConfigs Load(string path)
        {
            Config_Reader cfg_reader = new Library.Config_Reader(path, "=");
            Configs cfgs = cfg_reader.Configs;
            EdgesConfigs result = new EdgesConfigs();
            // Dictionary.Add throws ArgumentException on a duplicate key, so two sections with the
            // same name make Load fail.
            cfgs.ForEach(c => result.configs.Add(c.Name, c));
            return result;
        }
        public Config Config(string kind) 
        {
            foreach (string key in configs.Keys)
            {
                if (key.ToUpper() == kind.ToUpper())
                {
                    return configs[key];
                }
            }
            return null;
        }
        public Config ConfigByKWord(string KWord)
        {
            foreach (var config in configs.Values)
            {
                if (config.AsString("Keyword") == KWord)
                {
                    return config;
                }
            }
            return null;
        }
        public Config ConfigByLayer(string layer)
        {
            foreach (var config in configs.Values)
            {
                // A null layer argument throws NullReferenceException when ToUpper is called on
                // it.
                if(config.AsString("Layer").ToUpper() == layer.ToUpper())
                {
                    return config;
                }
            }
            return null;
        }
    }
}
