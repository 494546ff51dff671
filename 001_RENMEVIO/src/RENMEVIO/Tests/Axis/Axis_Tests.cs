/*
 * Suite that registers the overlay axis finder test case by its type.
 */
using ZWTests;

namespace RENMEVIO.Tests.Axis
{
    class Axis_Tests : T_TestSuite
    {
        public Axis_Tests()
        {
            _tests.Add(typeof(t_AxisFinderByOverlaying));
        }

    }
}
