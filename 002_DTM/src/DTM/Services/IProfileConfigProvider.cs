/*
 * Declares a settable profile configuration and an Initialize step that returns a bool.
 */
using DTM.Model;

namespace DTM.Services
{
    public interface IProfileConfigProvider
    {
        IProfileConfig Config
        {
            get;set;
        }
        bool Initialize();
    }
}
