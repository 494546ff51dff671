/*
 * Declares settable X and Y scale factors and a base level, plus access to the Config object that
 * backs them.
 */
using DTM.Model;
using DTM.UI;
using Library;

namespace DTM.Model
{
    public interface IProfileConfig
    {
        double XFactor
        {
            get; set;
        }
        double YFactor
        {
            get; set;
        }
        double BaseLevel
        {
            get;
            set;
        }
        Config AsConfig();
    }
}
