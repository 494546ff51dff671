/*
 * Runs the test types of a suite through reflection and tallies the outcome. Each type is created
 * with its parameterless constructor, public or not, and is then handled as a test case or as a
 * nested suite; any other type, or a constructor that throws, counts as one failure. A case runs
 * Initialize, then Evaluate, then has its transaction ended before Finalize, and it passes only
 * when both statuses are OK and nothing threw. A nested suite prints its name and runs its own
 * list, and its totals are added to this suite's.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;

namespace ZWTests
{
    // A list of test types, each a T_TestCase or a nested T_TestSuite. Evaluate runs them in order and prints
    // each case's name with "passed" or "failed: <message>"; a failing case does not stop the others.
    public abstract class T_TestSuite
    {
        protected List<Type> _tests = new List<Type>();

        public int Passed { get; private set; }

        public int Failed { get; private set; }

        public void Add(Type testType) => _tests.Add(testType);

        public virtual ErrorStatus Initialize() => ErrorStatus.OK;

        public virtual void Evaluate()
        {
            _tests.ForEach(Run);
            Print($"{GetType().Name}: {Passed} passed, {Failed} failed");
        }

        // not a destructor: the suite's clean-up step (hence warning CS0465)
        public virtual ErrorStatus Finalize() => ErrorStatus.OK;

        private void Run(Type type)
        {
            object test;
            try
            {
                // The true argument lets a non-public parameterless constructor be used; an
                // abstract type, or one without such a constructor, throws and is reported under
                // the type's name.
                test = Activator.CreateInstance(type, true);
            }
            catch (System.Exception e)
            {
                Fail(type.Name, e);
                return;
            }

            switch (test)
            {
                case T_TestCase testCase:
                    Run(testCase);
                    break;
                case T_TestSuite suite:
                    Run(suite);
                    break;
                default:
                    Fail(type.Name, $"{type.FullName} is neither a T_TestCase nor a T_TestSuite");
                    break;
            }
        }

        private void Run(T_TestCase testCase)
        {
            var name = testCase.GetType().Name;
            try
            {
                var status = testCase.Initialize();
                if (status != ErrorStatus.OK)
                {
                    Fail(name, $"Initialize returned {status}");
                    return;
                }
                try
                {
                    testCase.Evaluate();
                }
                finally
                {
                    // The transaction is ended before Finalize, so clean-up never runs inside the
                    // test's open transaction. Finalize runs even when Evaluate throws, but then
                    // its status is ignored and Evaluate's exception is reported. If Finalize
                    // itself throws, its exception replaces Evaluate's.
                    testCase.EndTransaction();
                    status = testCase.Finalize();
                }
                if (status != ErrorStatus.OK)
                {
                    Fail(name, $"Finalize returned {status}");
                    return;
                }
                Pass(name);
            }
            catch (System.Exception e)
            {
                Fail(name, e);
            }
            finally
            {
                // This covers an Initialize that opened a transaction and then returned an error
                // or threw; when the inner finally already ran, tr is null and this call does
                // nothing.
                testCase.EndTransaction();
            }
        }

        private void Run(T_TestSuite suite)
        {
            var name = suite.GetType().Name;
            Print(name);
            try
            {
                var status = suite.Initialize();
                if (status != ErrorStatus.OK)
                {
                    Fail(name, $"Initialize returned {status}");
                    return;
                }
                try
                {
                    suite.Evaluate();
                }
                finally
                {
                    status = suite.Finalize();
                }
                if (status != ErrorStatus.OK)
                    Fail(name, $"Finalize returned {status}");
            }
            catch (System.Exception e)
            {
                Fail(name, e);
            }
            finally
            {
                // The counts are merged in finally, so a nested suite that threw midway still adds
                // the cases it had counted. Its own Initialize or Finalize failure is counted
                // once, through this suite's Fail.
                Passed += suite.Passed;
                Failed += suite.Failed;
            }
        }

        private void Pass(string name)
        {
            Passed++;
            Print($"{name} passed");
        }

        private void Fail(string name, string message)
        {
            Failed++;
            Print($"{name} failed: {message}");
        }

        private void Fail(string name, System.Exception e) => Fail(name, MessageOf(e));

        // an assertion by its message; any other error by its type and message
        private static string MessageOf(System.Exception e)
        {
            // An exception thrown inside a constructor called by Activator.CreateInstance arrives
            // wrapped in TargetInvocationException; the loop unwraps it so the innermost error is
            // reported.
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            // For example, a failed ZWAssert gives "CaseA failed: expected 5, actual 4", and a
            // null dereference gives "CaseA failed: NullReferenceException: ...".
            return e is ZWAssertException ? e.Message : $"{e.GetType().Name}: {e.Message}";
        }

        private static void Print(string text)
        {
            // ZWPrinter.Print adds no line break, so each report starts with one and stands on its
            // own line.
            ZWPrinter.NewLine();
            ZWPrinter.Print(text);
        }
    }
}
