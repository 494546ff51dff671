/*
 * Suite that registers the orthogonal 2D cross-section kilometrage test by type.
 */
using ZWTests;

namespace RENMEVIO.Tests
{
    class Kilometrage_Tests : T_TestSuite
    {
        public Kilometrage_Tests()
        {
            _tests.Add(typeof(t_CorssectionOrthoDistance2D));
        }
    }
}
