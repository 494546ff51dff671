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
            if(configs == null || configs.Count == 0)
            {
                return "";
            }
            return string.Join(separator, KWords);
        }
        private List<string> KWords
        {
            get
            {
                List<string> kwords = new List<string>();
                foreach (var kv in configs)
                {
                    string layer = kv.Value.AsString("Keyword");
                    if (!string.IsNullOrEmpty(layer))
                    {
                        kwords.Add(layer);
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
            foreach (var key in configs.Values)
            {
                if (key.AsString("Keyword") == KWord)
                {
                    return key;
                }
            }
            return null;
        }
        public Config ConfigByLayer(string layer)
        {
            foreach (var key in configs.Values)
            {
                if(key.AsString("Layer").ToUpper() == layer.ToUpper())
                {
                    return key;
                }
            }
            return null;
        }
    }
}
