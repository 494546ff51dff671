/*
 * Suite that registers the description format test case by its type.
 */
using ZWTests;

namespace RENMEVIO.Tests
{
    class Description_Tests : T_TestSuite
    {
        public Description_Tests()
        {
            _tests.Add(typeof(t_Description_Format));
        }
    }
}
