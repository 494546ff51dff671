/*
 * Unit checks, run without a drawing, of the library pieces the DTM commands rely on: point text
 * import, dialog memory and config files, 2D kilometrage, culture-tolerant number parsing, point
 * number lists, kilometre formatting and attribute placeholders. The assembly-level
 * CollectionBehavior turns off parallel test runs for the whole assembly, so tests that change
 * shared files, the current directory or the culture do not overlap.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DTM.Model;
using DTM.Services;
using DTM.Services.Profile;
using Library;
using RENMEVIO.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENMEVIO.Tests
{
    // The rules the jobs of 002_DTM rest on: point files, configs, kilometrage, number lists, attribute placeholders.
    public class DtmRulesTests
    {
        private static string TempFile(string name) => Path.Combine(Path.GetTempPath(), "renmevio-tests", name);

        [Fact]
        public void PointsTextFileGivesOnePointPerLineWithMissingHeightAsZero()
        {
            // a header line, a blank line, a malformed row and a decimal comma are no points
            var reader = new ImportPoint_Txt(new List<string> { "Nr X Y Z", "12 5000.50 6000.25 150.3", "", "14 5020 x 150", "15 5030,5 6003 150", "13 5010 6001" },
                new ImportPoints_reader_cfg { ColumnSeparator = " ", ColumnsOrder = "NXYZ" });

            reader.Import();

            // Only well-formed rows become points, in file order; the header, the blank line and
            // the rows with "x" or "5030,5" are dropped.
            Assert.Equal(new[] { "12", "13" }, reader.Points.Select(p => p.Nr));
            Assert.Equal(new Point(5000.5, 6000.25, 150.3), reader.Points[0]);
            // Row 13 has no Z column, so its height reads as 0.
            Assert.Equal(0, reader.Get("13").Value.H);
        }

        [Fact]
        public void DialogMemoryIsWrittenAndReadBackThroughConfigFiles()
        {
            var path = TempFile("Profile_dlg.mem");
            var items = new ProfileItems();
            items.Add(new ProfileItem("Oś", new List<object> { "4F1", "4F2" }));
            var store = new Profile_dlg_mem_Store(path);

            store.Save(new Profile_dlg_mem { TemplatePath = @"Templates\a=b.dwg", Config = new ProfileConfig(new Config("Profile").Set("XScale", 0.001).Set("BaseLevel", 12.5)), ProfilItems = items });
            var mem = store.FromFile().Value;

            // The value containing '=' and a backslash reads back unchanged through the store's
            // file format.
            Assert.Equal(@"Templates\a=b.dwg", mem.TemplatePath);
            Assert.IsType<ProfileConfig>(mem.Config);
            // Saved under the config key XScale, the value comes back as XFactor.
            Assert.Equal(0.001, mem.Config.XFactor);
            Assert.Equal(12.5, mem.Config.BaseLevel);
            Assert.Equal(new List<object> { "4F1", "4F2" }, (mem.ProfilItems["Oś"] as ProfileItem).Item);
        }

        [Fact]
        public void ImportPointsSettingsAreReadFromATabSeparatedFile()
        {
            var folder = TempFile("Appdata") + Path.DirectorySeparatorChar;
            new Config_Saver(folder + "ImportPoints.cfg", "\t").Save(new Config("ImportPoints_draw_cfg").Set("Point_Template", "Pikieta").Set("H_FromAttribute", "N"));

            var drawer = ImportPoints_cfg.Load(folder).Drawer;

            Assert.Equal("Pikieta", drawer.Point_Template);
            // The tab-separated file's "N" reads as false.
            Assert.False(drawer.H_FromAttribute);
        }

        [Fact]
        public void KilometrageAlongACurveIsThe2DLengthUpToTheClosestAxisPoint()
        {
            var km = new ByCurve2DKilometrage(new DTM.Model.Axis(new List<Point> { new Point(0, 0, 0), new Point(3, 4, 100), new Point(3, 10, 0) }));

            // Only X and Y count: the first segment, (0,0) to (3,4), is 5 long whatever its
            // heights.
            Assert.Equal(5, km.GetAt(new Point(3, 4, 100)), 9);
            // 5 for the first segment plus 6 for the second, (3,4) to (3,10), gives 11.
            Assert.Equal(11, km.EndKm, 9);
            // (4,7) is closest to (3,7) on the second segment, so the kilometrage is 5 + 3 = 8.
            Assert.Equal(8, km.GetAt(new Point(4, 7, 50)), 9);

            // beside the second segment of a bent axis: 2347.6 + 50 + 15
            var axis = new DTM.Model.Axis(new List<Point> { new Point(100, 200, 0), new Point(130, 240, 0), new Point(160, 240, 0), new Point(160, 280, 0) }) { BaseKilometrage = 2347.6 };
            // (145,243) projects to (145,240), 15 along the second segment after the first
            // segment's 50, so 2347.6 + 50 + 15 = 2412.6.
            Assert.Equal(2412.6, new ByAxis2DKilometrage(axis).GetAt(new Point(145, 243, 52.5)), 9);
            Assert.Equal(2397.6, new ByAxis2DKilometrage(axis).GetAt(new Point(130, 240, 0)), 9);
        }

        [Fact]
        public void NumbersAreReadInvariantElseInTheCurrentCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("pl-PL");
            try
            {
                // RENMEVIO_Axis.BaseKilometrage writes value.ToString() in the current culture
                Assert.Equal(1234.5, new Config("Axis").Set("BaseKm", 1234.5.ToString()).AsDouble("BaseKm", 0), 9);
                Assert.Equal(1234.5, new Config("Axis").Set("BaseKm", "1234.5").AsDouble("BaseKm", 0), 9);
                // a typed number that is not a number is NaN, not 0
                Assert.True(double.IsNaN("abc".FromString()));
            }
            finally
            {
                // Restored in finally so the Polish culture does not leak into later tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PointNumberListsExpandRanges()
        {
            var encoder = new PointsEncoder();

            encoder.Encode("1-3, 7 A12  5-4 B-C");

            // "1-3" expands to 1, 2, 3; "5-4" counts down; a token that is not a numeric range,
            // like "B-C" or "A12", is kept as written; commas and repeated spaces both separate.
            Assert.Equal(new[] { "1", "2", "3", "7", "A12", "5", "4", "B-C" }, encoder.Codes);
        }

        [Fact]
        public void KilometrageIsWrittenAsKmPlusMetres()
        {
            // Metres are rounded and padded to three digits after the plus: 1234.5 gives 1+235 and
            // 12.2 gives 0+012.
            Assert.Equal("1+235", KM_Format.AsString(1234.5));
            Assert.Equal("0+012", KM_Format.AsString(12.2));
        }

        [Fact]
        public void AttributePlaceholdersAreReplacedByProfileValues()
        {
            var axis = new DTM.Model.Axis(new List<Point> { new Point(0, 0, 0), new Point(1234.4, 0, 0) }) { BaseKilometrage = 1000 };
            var attributes = new WybraneAtrybuty();
            attributes.Set("SKALA", "1:@XScaleFactor/@YScaleFactor");
            attributes.Set("OPIS", "km @MinWKm - @MaxWKm, poziom @BaseLevel");

            // XFactor 0.001 and YFactor 0.005 appear as 1000 and 200. The axis runs from km 1000
            // to 1000 + 1234.4 = 2234.4, written 1+000 and 2+234, and BaseLevel prints with two
            // decimals.
            var values = new AttributesValuesInterpreter(new ProfileConfig { XFactor = 0.001, YFactor = 0.005, BaseLevel = 12.5 }, axis)
                .ReCalcAttributesValues(attributes).Atrybuty;

            Assert.Equal("1:1000/200", values["SKALA"]);
            Assert.Equal("km 1+000 - 2+234, poziom 12.50", values["OPIS"]);
        }
    }
}
