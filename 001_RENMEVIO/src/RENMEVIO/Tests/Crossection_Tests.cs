/*
 * Suite that registers the orthogonal cross-section points test case by its type.
 */
using ZWTests;
using RENMEVIO.Tests.Crossections;

namespace RENMEVIO.Tests
{
    class Crossection_Tests : T_TestSuite
    {
        public Crossection_Tests()
        {
            
            _tests.Add(typeof(t_OrthoPointsProvider));
        }
    }
}
