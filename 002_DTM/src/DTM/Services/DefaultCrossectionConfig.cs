/*
 * Supplies fixed cross-section settings at scales 1:500 horizontally and 1:200 vertically; each
 * read builds a new config, and assignments are ignored.
 */
using DTM.Model;

namespace DTM.Services {
    public class DefaultCrossectionConfig : IProfileConfigProvider
    {
        public IProfileConfig Config
        {
            get { return new CrossectionConfig() { XFactor = 1 / 500.0, YFactor = 1 / 200.0, CrossectionsXSpace=3.4, CrossectionsYSpace=4.7}; }
			set { }
        }

		public bool Initialize()
		{
			return true;
		}
	}
}
