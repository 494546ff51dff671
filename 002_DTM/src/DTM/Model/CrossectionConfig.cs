/*
 * Gives typed access to cross-section settings kept in the shared Config, on top of the profile
 * scale and base-level keys it inherits. The Config constructor runs the base constructor first,
 * which writes "Profile" to Type; this class then writes "Crossection" over it. XSpace, YSpace and
 * YScaleAttribute return fixed defaults when their key is absent. The other properties read the
 * key straight through.
 */
using Library;
using System;

namespace DTM.Model
{
    public class CrossectionConfig : ProfileConfig
    {
        /// <summary>
        /// The base constructor creates a fresh Config, and no Type entry is written, unlike the
        /// Config constructor.
        /// </summary>
        public CrossectionConfig() : base()
        {

        }
        public CrossectionConfig(Config cfg) : base(cfg)
        {
            // This must run after the base constructor so that "Crossection" replaces the
            // "Profile" value the base just stored.
            _cfg.Set("Type", "Crossection");
        }
        public double CrossectionsXSpace
        {
            get
            {
                // The Has check tells a missing key apart from a stored value, so the 0 fallback
                // given to AsDouble is only reached once the key exists.
                if (!_cfg.Has("XSpace"))
                {
                    return 2.7; // Default value if not set
                }
                return _cfg.AsDouble("XSpace", 0);
            }
            set
            {
                _cfg.Set("XSpace", value);
            }
        }
        public double CrossectionsYSpace
        {
            get
            {
                if (!_cfg.Has("YSpace"))
                {
                    return 5.3; // Default value if not set
                }
                return _cfg.AsDouble("YSpace", 0);
            }
            set
            {
                _cfg.Set("YSpace", value);
            }
        }
        public string _AxisTag
        {
            get
            {
                return _cfg.AsString("AxisTag");
            }
            set
            {
                _cfg.Set("AxisTag", value);
            }
        }
        public string BlockNamePrefix
        {
            get
            {
                return _cfg.AsString("BlockNamePrefix");
            }
            set
            {
                _cfg.Set("BlockNamePrefix", value);
            }
        }
        public string _XScaleAttribute
        {
            get
            {
                return _cfg.AsString("XScaleAttribute");
            }
            set
            {
                _cfg.Set("XScaleAttribute", value);
            }
        }
        public string _YScaleAttribute
        {
            get
            {
                if (!_cfg.Has("YScaleAttribute"))
                {
                    return "SKALAPIONOWA"; // Default value if not set
                }
                return _cfg.AsString("YScaleAttribute");
            }
            set
            {
                _cfg.Set("YScaleAttribute", value);
            }
        }
    }
}
