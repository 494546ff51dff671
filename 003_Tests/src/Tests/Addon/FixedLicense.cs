/*
 * Implements a license that ends at a fixed moment: GetState compares the current UTC time with
 * that moment, IsActive treats only the expired state as inactive, and ToString builds its text
 * from IsActive.
 */
using License;
using System;

namespace RENMEVIO_Tests
{
    internal class FixedLicense : ILicense
    {
        protected DateTime _deathline;

        public FixedLicense(DateTime timestamp)
        {
            _deathline = timestamp;
        }

        public void Check()
        {
        }
        public LicenseStateComponent GetState()
        {
            // Checked in order: past the deadline is expired, within 15 days before it is
            // expiring, otherwise active; a deadline on the 20th reports expiring after the 5th.
            if (DateTime.UtcNow > _deathline)
            {
                return new ExpiredState();
            }
            else if (DateTime.UtcNow > _deathline - new TimeSpan(15, 0, 0, 0))
            {
                return new ExpiringState();
            }
            return new ActiveState();
        }

        public override bool IsActive()
        {
            // An expiring license still counts as active.
            if (GetState() is ExpiredState)
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            string ret = "License";
            if (IsActive())
                ret += " is active until ";
            else
                ret += " expired ";
            return ret + _deathline.ToShortDateString();
        }
    }
}
