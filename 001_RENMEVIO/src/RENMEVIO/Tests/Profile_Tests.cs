/*
 * Suite that registers the 2D profile kilometrage test case by type.
 */
using ZWTests;

namespace RENMEVIO.Tests
{
    class Profile_Tests : T_TestSuite
    {
        public Profile_Tests()
        {
            _tests.Add(typeof (t_Profil_Kilometraż2d));
        }
    }
}
