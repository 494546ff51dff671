/*
 * Runs the plugin's in-drawing test commands, DTM:Tests and Test_DTM_DrawPoints, on sample data
 * and asserts on the report lines they print. One test edits a copy of the sample drawing, which
 * is loaded as XML, to make one case fail and shows the other still passes. Another sets the
 * current directory so the command's relative path to the sample points file resolves. After
 * restoring the directory, it checks the drawn point blocks against that file.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Xunit;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Tests
{
    // J28, J29: the in-drawing test commands DTM:Tests and Test_DTM_DrawPoints, run through ZWTests.
    public class InDrawingTests
    {
        // tests/data/crossection.dwg: the cross-section axis EE3 through the survey points 58..45
        private static string Sample([CallerFilePath] string source = "") =>
            Path.Combine(Path.GetDirectoryName(source), "..", "data", "crossection.dwg");

        /// <summary>
        /// Deletes any earlier contents, so each run starts from an empty folder.
        /// </summary>
        private static string TempDir(string name)
        {
            var dir = Path.Combine(Path.GetTempPath(), "renmevio-tests", name);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            return Directory.CreateDirectory(dir).FullName;
        }

        [Fact]
        public void TestsOnTheSampleDrawingPassEveryCase()
        {
            var output = PluginHost.Start(Sample(), "DTM:Tests");

            Assert.Contains("t_CorssectionOrthoDistance2D passed", output);
            Assert.Contains("t_OrthoPointsProvider passed", output);
            Assert.Contains("DTM_ManualTests: 2 passed, 0 failed", output);
        }

        [Fact]
        public void FailingCaseIsReportedWithItsReasonAndTheNextCaseStillRuns()
        {
            // point 52 moved 1 m along the cross-section, the axis left as it was
            var drawing = XDocument.Load(Sample());
            // The block whose text contains Nr=52 gets a new position, with the cross-section axis
            // left where it was.
            drawing.Descendants("BlockReference").Single(b => b.ToString().Contains("Nr=52")).SetAttributeValue("position", "514.4853,1199.7,101.21");
            var moved = Path.Combine(TempDir("moved52"), "crossection.dwg");
            drawing.Save(moved);

            var output = PluginHost.Start(moved, "DTM:Tests");

            // Moving the point 1 m along the cross-section shifts the measured distance from
            // 13.4853 to 14.4853, outside the 0.01 tolerance.
            Assert.Contains("t_CorssectionOrthoDistance2D failed: expected 13.4853 ± 0.01, actual 14.4853", output);
            Assert.Contains("t_OrthoPointsProvider passed", output);
            Assert.Contains("DTM_ManualTests: 1 passed, 1 failed", output);
        }

        [Fact]
        public void DrawPointsDrawsTheShippedSampleFileWithThePointTemplate()
        {
            // README's start folder bin/Debug/net48: ..\..\..\DTM_Tests\SampleData\12_MAL.txt is the repository's own file
            var previous = Directory.GetCurrentDirectory();
            // tests/data sits two levels below the repository root, so the new current folder is
            // root/bin/Debug/net48, and ..\..\..\DTM_Tests\SampleData reaches the root's own
            // sample folder.
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(Sample()), "..", "..", "bin", "Debug", "net48")).FullName);
            try
            {
                var output = PluginHost.Start(null, "Test_DTM_DrawPoints");

                Assert.DoesNotContain("Failed to import template", output);
                Assert.Contains("Points_Draw_test passed", output);
            }
            finally
            {
                // Restored before the drawing is read, so a failed assertion above cannot leave
                // the process in the other folder.
                Directory.SetCurrentDirectory(previous);
            }
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                // point blocks made from the template: they carry its attribute NUMER
                var points = space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>()
                    .Where(b => b.AttributeCollection.Cast<ObjectId>().Any(id => ((AttributeReference)tr.GetObject(id, OpenMode.ForRead)).Tag == "NUMER"));
                // at the file's coordinates ("number X Y Z")
                var file = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(Sample()), "..", "..", "DTM_Tests", "SampleData", "12_MAL.txt")).Select(l => l.Split(' '));
                // Positions are compared as sorted "X Y" strings with two invariant decimals, one
                // for each file line and point block.
                Assert.Equal(file.Select(f => f[1] + " " + f[2]).OrderBy(p => p), points.Select(b => b.Position.X.ToString("0.00", CultureInfo.InvariantCulture) + " " + b.Position.Y.ToString("0.00", CultureInfo.InvariantCulture)).OrderBy(p => p));
                // with the number and the height in the attributes the test names (Numer, H)
                string Attribute(BlockReference b, string tag) => b.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)tr.GetObject(id, OpenMode.ForRead)).Single(t => t.Tag == tag).TextString;
                // The file's height is parsed invariant and printed with the current culture, then
                // compared with the H attribute text next to the number.
                Assert.Equal(file.Select(f => f[0] + " " + double.Parse(f[3], CultureInfo.InvariantCulture)).OrderBy(p => p), points.Select(b => Attribute(b, "NUMER") + " " + Attribute(b, "H")).OrderBy(p => p));
            }
        }
    }
}
