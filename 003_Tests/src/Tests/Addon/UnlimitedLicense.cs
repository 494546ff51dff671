/*
 * A license that never ends: Check does nothing, GetState always returns an active state and
 * IsActive always returns true.
 */
using License;

namespace RENMEVIO_Tests
{
    internal class UnlimitedLicense : ILicense
    {
        public void Check()
        {
        }

        public LicenseStateComponent GetState()
        {
            return new ActiveState();
        }

        public override bool IsActive()
        {
            return true;
        }

        public override string ToString()
        {
            return "License  is active";
        }
    }
}
