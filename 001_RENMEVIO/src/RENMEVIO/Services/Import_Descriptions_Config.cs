/*
 * Settings for importing descriptions, kept as key/value pairs in a Config. Only the
 * DescriptionHeader key is exposed, through a property.
 */
using Library;
using System.Linq;

namespace RENMEVIO.Services
{
    public class Import_Descriptions_Config : Config
    {
        public Import_Descriptions_Config() : base("Import_Descriptions_Config") { }
        public Import_Descriptions_Config(Config cfg) : base(cfg)
        {}
        public string DesctiptionHeaderTag { 
            get => AsString("DescriptionHeader"); 
            set => Set("DescriptionHeader",value); 
        }


        /// <summary>
        /// Reads the file with "=" as the separator and uses the first config found. When the file
        /// yields none, it falls back to Default, whose header value is "Description".
        /// </summary>
        public static Import_Descriptions_Config Load(string path)
        {
            var reader = new Config_Reader(path, "=");
            var config = reader.Configs.FirstOrDefault();
            return new Import_Descriptions_Config(config??Default);
        }
        public static Import_Descriptions_Config Default
        {
            get
            {
                var config = new Import_Descriptions_Config();
                config.Set("DescriptionHeader", "Description");
                return config;
            }
        }

    }
}
