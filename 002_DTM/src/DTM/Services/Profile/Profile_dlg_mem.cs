/*
 * Keeps the state of the profile dialog (template path, chosen attributes, scale config and
 * profile items) and stores it in a config file. Save writes one "Data" section, made from Config
 * with TemplatePath added, and, when items exist, one "ProfileItems" section with each item's
 * values joined by commas. FromFile reverses this: it returns null when the file or "Data" section
 * is missing and picks the config class from the "Type" value. Only Config, TemplatePath and
 * ProfilItems take part in saving and loading.
 */
using Library;
using DTM.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DTM.Services.Profile
{
    /// <summary>
    /// Profile_dlg_mem is a struct, so AddAttribute and the Update overloads change only the
    /// variable they are called on. A copy taken earlier keeps its old Config and ProfilItems. It
    /// also keeps a null Atrybuty if none existed yet, while copies made later share the same
    /// WybraneAtrybuty object.
    /// </summary>
    public struct Profile_dlg_mem : IProfileConfigProvider
    {
        public string TemplatePath { get; set; }
        /// <summary>
        /// Gives the file name without extension only when the file exists, otherwise an empty
        /// string.
        /// </summary>
        public string TemplateName => File.Exists(TemplatePath) ? Path.GetFileNameWithoutExtension(TemplatePath) : "";
        public WybraneAtrybuty Atrybuty { get; set; }
        public IProfileConfig Config { get; set; }
        public IProfileItems ProfilItems { get; set; }

        public bool Initialize()
        {
            return true;
        }

        public void AddAttribute(string Tag, string Val)
        {
            if (Atrybuty == null) Atrybuty = new WybraneAtrybuty();
            Atrybuty.Set(Tag, Val);
        }

        public void Update(IProfileConfig config)=> Config = config;

        public void Update(IProfileItems profilItems)=> ProfilItems = profilItems;

    }

    public class Profile_dlg_mem_Store
    {
        string MemPath { get; set; }

        public Profile_dlg_mem_Store(string path)
        {
            MemPath = path;            
        }

        public Profile_dlg_mem? FromFile()
        {
            if (string.IsNullOrEmpty(MemPath) || !File.Exists(MemPath)) return null;          
            var reader = new Config_Reader(MemPath);
            var data = reader.Configs.Get("Data");
            
            if (data.Count==0) return null;
            var dane = data[0];

            var re = new Profile_dlg_mem()
            {
                TemplatePath = dane.AsString("TemplatePath"),
            };

            // Only "Crossection" and "Profile" are recognised. Any other Type leaves Config null.
            if (dane.AsString("Type")=="Crossection") re.Config = new CrossectionConfig(data[0]);
            if (dane.AsString("Type")=="Profile") re.Config = new ProfileConfig(data[0]);

            var items = reader.Configs.Get("ProfileItems");

            if (items != null && items.Count > 0)
            {
                var pitems = items[0];
                re.ProfilItems = new ProfileItems();

                var asDict = new ConfigToDictionary(pitems);

                foreach (var k in asDict.AsDictionary)
                {
                    var tag = k.Key;
                    // Values split on commas with empty entries dropped, and each is kept as a
                    // string object. For example, "1,,2" gives ["1","2"]. Values saved as other
                    // types come back as strings, and a value that itself contained a comma comes
                    // back as two.
                    var vals = k.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    var obj = new List<Object>();
                    vals.ForEach(val=>obj.Add(val));
                    re.ProfilItems.Add(new ProfileItem(tag,obj));
                }
            }

            return re;
        }

        public void Save(Profile_dlg_mem mem)
        {
            UserFile.EnsurePathExist(MemPath);
            var saver = new Config_Saver(MemPath);
            // TemplatePath goes into the same section as the config fields, which is where
            // FromFile reads it and Type from.
            var cfg = mem.Config.AsConfig();
            cfg.Name = "Data";
            cfg.Set("TemplatePath",mem.TemplatePath);
            var configs = new Configs();
            configs.Add(cfg);            

            var items = mem.ProfilItems;

            if(mem.ProfilItems!=null)
            {
                var itemsCfg = new Config("ProfileItems");

                foreach (var item in items.Items)
                {
                    // Only ProfileItem entries are written. An Item that is not a List<object> is
                    // written as an empty value.
                    if(item is ProfileItem tmp)
                    {
                        var vals = tmp.Item as List<object> ?? new List<object>();
                        
                        var valLine = string.Join(",", vals);
                        itemsCfg.Set(tmp.Name,valLine);
                    }
                }
                configs.Add(itemsCfg);
            }

            saver.Save(configs);
        }
    }
}
