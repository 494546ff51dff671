/*
 * Exposes the profile scale factors and base level as typed views over one Config object. AsConfig
 * returns that same instance, so changes made through either side are shared. Reads pass 0 as the
 * AsDouble fallback. The parameterless constructor starts a fresh Config named "Data", while the
 * other constructor adopts the caller's Config.
 */
using Library;
using System;

namespace DTM.Model
{
    public class ProfileConfig : IProfileConfig
    {
        protected Config _cfg;
        public ProfileConfig()
        {
            _cfg = new Config("Data");
        }
        public ProfileConfig(Config cfg)
        {
            _cfg = cfg;
            // Writes "Profile" into the caller's Config, replacing any Type it already held.
            _cfg.Set("Type", "Profile");
        }
        public double XFactor
        {
            get
            {
                return _cfg.AsDouble("XScale", 0);
            }
            set
            {
                _cfg.Set("XScale", value);
            }
        }
        public double YFactor
        {
            get
            {
                return _cfg.AsDouble("YScale", 0);
            }
            set
            {
                _cfg.Set("YScale", value);
            }
        }
        public double BaseLevel
        {
            get
            {
                return _cfg.AsDouble("BaseLevel", 0);
            }
            set
            {
                _cfg.Set("BaseLevel", value);
            }
        }
        public Config AsConfig()
        {
            return _cfg;
        }
    }
}
