/*
 * Supplies an IProfileConfig loaded lazily from a config file, falling back to fixed defaults.
 * DefaultProfilConfig provides the fallback factors 0.001 and 0.005, which read as scale 1:1000
 * horizontally and 1:200 vertically.
 */
namespace DTM.Services
{   
    using Library;
    using System.Linq;
    using DTM.Model;
    using System.Windows.Forms;

    public class ProfilConfigFromMem : IProfileConfigProvider
    {
        protected IProfileConfig _config;

        public ProfilConfigFromMem(string path)
        {
            configPath = path;
        }

        public  IProfileConfig Config {
            get
            {
                // Reading Config loads the file on first use, unless a value was assigned first.
                if (_config == null) Initialize();
                return _config;
            }
            set { _config = value; }
        } 

        public virtual bool Initialize()
        {
            var reader = new Config_Reader(configPath);
            // No sections, or no "Profile" section, gives the defaults. Otherwise the first
            // "Profile" section is wrapped in ProfileConfig. The method returns true in every
            // case.
            if (reader.Configs == null || reader.Configs.Count == 0)
                _config = new DefaultProfilConfig().Config;
            else if (reader.Configs.Get("Profile").Count > 0)
            {
                var profileCfg = reader.Configs.Get("Profile").First();
                _config = new ProfileConfig(profileCfg);
            }
            else _config = new DefaultProfilConfig().Config;
            return true;
        }

        protected string configPath { get; set; }
    }

    public class DefaultProfilConfig : IProfileConfigProvider
    {
        public IProfileConfig Config {
            // A new ProfileConfig is built on each read, so changes made to a returned instance
            // are not kept. Assigning Config has no effect.
            get => new ProfileConfig() {
                XFactor = 0.001,
                YFactor = 0.005
            };
            set { }
        }

        public bool Initialize()
        {
            return true;
        }
    }
}
