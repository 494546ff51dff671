/*
 * Registers the DTM:Tests command, which builds a private suite instance and runs its Initialize,
 * Evaluate and Finalize steps in that order.
 */
using ZwSoft.ZwCAD.Runtime;
using ZWTests;

namespace RENMEVIO.Tests
{
    internal class DTM_ManualTests : T_TestSuite
    {
        [CommandMethod("DTM:Tests")]
        public static void DTM_Tests()
        {
            var test = new DTM_ManualTests();
            test.Run();

        }

        private DTM_ManualTests() { }
        void Run()
        {
            var test = new DTM_ManualTests();
            try
            {
                test.Initialize();
                test.Evaluate();
                test.Finalize();
            }
            catch (System.Exception ex){ throw ex; }
        }

        /// <summary>
        /// Suites are added here rather than in the constructor; only the kilometrage and
        /// cross-section suites run under this command.
        /// </summary>
        public override ZwSoft.ZwCAD.Runtime.ErrorStatus Initialize()
        {
            _tests.Add(typeof(Kilometrage_Tests));
            _tests.Add(typeof(Crossection_Tests));
            return ZwSoft.ZwCAD.Runtime.ErrorStatus.OK;
        }

    }
}
