/*
 * Passes a Library.Config to the base constructor and exposes the base's _cfg member as a
 * string-to-string dictionary.
 */
using System.Collections.Generic;

namespace DTM
{
    public class ConfigToDictionary : Library.Config
    {
        public ConfigToDictionary(Library.Config cfg)
            : base(cfg)
        { }

        public Dictionary<string, string> AsDictionary => _cfg;
    }

}
