/*
 * Loads the cross-section drawing config from an "=" separated file. The first "Crossection" entry
 * is used when present, and an empty file or one without that entry falls back to
 * DefaultCrossectionConfig. Initialize reports true in every case.
 */
using DTM.Model;
using Library;
using System.Linq;

namespace DTM.Services {
    public class CrossectionConfigFromMem : ProfilConfigFromMem
    {
        public	CrossectionConfigFromMem(string path):base(path)
        { }

        public override bool Initialize()
		{
			var data = new Library.Config_Reader(configPath, "=");


			if (data.Configs == null || data.Configs.Count == 0) { 
				_config = new DefaultCrossectionConfig().Config;
				return true;
			}

			if (data.Configs.Get("Crossection").Count > 0) {

				var config = data.Configs.Get("Crossection").First();

				_config = new CrossectionConfig(config);


			} else { 
			 _config = new DefaultCrossectionConfig().Config;
            }
			return true;
		}
	}
}
