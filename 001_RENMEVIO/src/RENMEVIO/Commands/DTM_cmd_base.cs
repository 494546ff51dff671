/*
 * Root of all commands. It holds the static license and the no-license callback shared by every
 * command, plus one text provider per instance. Initialize runs the license check before a command
 * proceeds.
 */
using System;

namespace RENMEVIO.Commands
{
    public abstract class DTM_cmd_base
    {
        public static License.ILicense License;
        public static Action NoLicenseFoud;

        protected Library.ITextProvider texts = new DTM.UI.DTM_Texts();

        protected DTM_cmd_base()
        { }

        protected virtual bool Initialize()
        {
            if (!CheckLicense()) return false;

            return true;
        }

        protected virtual void Evaluate()
        {
        }

        protected virtual bool CheckLicense()
        {
            // A missing license counts as inactive. Either case raises NoLicenseFoud and makes
            // Initialize return false.
            if (License is null || !License.IsActive())
            {
                NoLicenseFoud?.Invoke();
                return false;
            }

            return true;
        }
    }
}
