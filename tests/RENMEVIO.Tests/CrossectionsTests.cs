/*
 * Drives the plug-in's cross-section commands end to end and checks what lands in the drawing.
 * PluginHost feeds scripted command-line answers, and Dialogs handlers act on each form as it
 * opens. Sections then reads model space back into plain values for the assertions. The
 * constructor clears the remembered dialog settings, both in memory and in the mem file, so a base
 * level saved by one test cannot leak into another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RENMEVIO.Commands;
using RENMEVIO.Model;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace RENMEVIO.Tests
{
    // J24-J26: cross-sections drawn from Templates\Crossections\DTM_Przekroj.dwg along the two cross-section axes of
    // tests/data/crossections.dwg (B1 over points 5, 2, 6 crossing the route axis at km 1+010; B0 over 7, 3, 8 at 1+030),
    // then their base level and horizontal scale changed.
    public class CrossectionsTests
    {
        /// <summary>
        /// Climbs four directories from the build output folder to tests/data.
        /// </summary>
        private static readonly string Drawing = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "data", "crossections.dwg");
        /// <summary>
        /// The dialog persists its settings here, and the first test checks that BaseLevel=95 was
        /// written.
        /// </summary>
        private static string MemPath => Path.Combine(Path.GetDirectoryName(PluginHost.PluginPath), "Appdata", "UI", "Crossection_dlg.mem");

        public CrossectionsTests()
        {
            // Mem and the file are both cleared; clearing only one would still let the other
            // supply earlier settings.
            DrawCrossectionWithConfig_cmd.Mem = null;
            File.Delete(MemPath);
        }

        /// <summary>
        /// Values are copied out of the transaction so assertions can compare plain numbers and
        /// strings.
        /// </summary>
        private class Section
        {
            public BlockReference Reference;
            public Dictionary<string, string> Attributes;
            /// <summary>
            /// Rounded to four decimals so exact tuple equality can be used despite floating-point
            /// noise.
            /// </summary>
            public List<(double X, double Y)> Terrain;
            public List<string> Labels;
            public List<double> HorizontalEnds;
        }

        /// <summary>
        /// Keeps only the model-space blocks the factory classifies as cross-sections, then
        /// classifies every entity inside each block definition and drops those it returns null
        /// for. Sorting by insertion X makes index 0 the leftmost block in the grid, so B1 (km
        /// 1+010) comes before B0.
        /// </summary>
        private static List<Section> Sections()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                return space.Cast<ObjectId>().Where(id => RENMEVIO_EntityFactory.Create(id, tr) is RENMEVIO_Crossection).Select(id =>
                {
                    var br = (BlockReference)tr.GetObject(id, OpenMode.ForRead);
                    var items = ((BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>()
                        .Select(i => RENMEVIO_EntityFactory.Create(i, tr)).Where(i => i != null).ToList();
                    // Single throws unless each block holds exactly one profile polyline.
                    var terrain = (Polyline)items.OfType<RENMEVIO_CrossectionProfileLine>().Single().entity;
                    return new Section
                    {
                        Reference = br,
                        Attributes = br.AttributeCollection.Cast<ObjectId>().Select(a => (AttributeReference)tr.GetObject(a, OpenMode.ForRead)).ToDictionary(a => a.Tag, a => a.TextString),
                        Terrain = Enumerable.Range(0, terrain.NumberOfVertices).Select(i => terrain.GetPoint2dAt(i)).Select(p => (Math.Round(p.X, 4), Math.Round(p.Y, 4))).ToList(),
                        Labels = items.OfType<RENMEVIO_CrossectionLabel>().Select(l => ((MText)l.entity).Contents).ToList(),
                        HorizontalEnds = items.OfType<RENMEVIO_CrossectionHorizontalLine>().Select(l => Math.Round(((Polyline)l.entity).EndPoint.X, 4)).ToList(),
                    };
                }).OrderBy(s => s.Reference.Position.X).ToList();
            }
        }

        // The cross-section dialog: the template chosen in the file dialog (Templates\Crossections\), base level 95, spacing 10, Rysuj.
        private static void ChooseTemplate(Form dialog)
        {
            // The inner handler serves the file dialog opened by SelectTemplate_btn, and disposing
            // it ends that handler once the click returns. "&" is stripped because a mnemonic may
            // prefix the button text.
            using (new Dialogs(files =>
            {
                Dialogs.All(files).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = "DTM_Przekroj.dwg";
                Dialogs.All(files).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            }))
            {
                Dialogs.Find<Button>(dialog, "SelectTemplate_btn").PerformClick();
            }
            var grid = Dialogs.Find<PropertyGrid>(dialog);
            var root = grid.SelectedGridItem;
            // Climbs to the root so the search covers every category, not just the selected one.
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            // Grandchildren of the root are the properties listed under each category.
            var items = root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).ToList();
            var level = items.Single(i => i.Label == "Poziom bazowy");
            // The invariant converter keeps "95" parsing the same under any culture.
            level.PropertyDescriptor.SetValue(grid.SelectedObject, level.PropertyDescriptor.Converter.ConvertFromInvariantString("95"));
            var spacing = items.Single(i => i.Label == "CrossectionsXSpace");
            spacing.PropertyDescriptor.SetValue(grid.SelectedObject, spacing.PropertyDescriptor.Converter.ConvertFromInvariantString("10"));
            Draw(dialog);
        }

        private static void Draw(Form dialog) => Dialogs.Find<Button>(dialog, "Continue_btn").PerformClick();

        [Fact]
        public void DrawCrossectionDrawsEachAxisFromTheTemplateInAGridOrderedByKm()
        {
            using (new Dialogs(ChooseTemplate))
            {
                // Answers in order: mode Rzeczywisty, select ALL, an empty answer ending the
                // selection, insertion point 0,-30.
                PluginHost.Start(Drawing, "DTM:DrawCrossection", "Rzeczywisty", "ALL", "", "0,-30");
            }

            var sections = Sections();
            Assert.Equal(2, sections.Count);
            var (b1, b0) = (sections[0], sections[1]);
            Assert.Equal(new[] { 0.0, -30 }, new[] { b1.Reference.Position.X, b1.Reference.Position.Y });
            // the widest block (8.88) plus the spacing typed in the dialog
            Assert.Equal(new[] { 18.88, -30 }, new[] { System.Math.Round(b0.Reference.Position.X, 2), b0.Reference.Position.Y });
            // distances along B1 0, 10, 18 m at 1:500, elevations 99.5, 101, 102.2 above base level 95 at 1:200
            Assert.Equal(new[] { (0.0, 2.25), (2.0, 3.0), (3.6, 3.6) }, b1.Terrain);
            // Elevations come first, then distances, all with two decimals.
            Assert.Equal(new[] { "99.50", "101.00", "102.20", "0.00", "10.00", "18.00" }, b1.Labels);
            // Every horizontal line is stretched to 3.6, the right end of the terrain.
            Assert.Equal(new[] { 3.6, 3.6, 3.6 }, b1.HorizontalEnds);
            // At 1:500 these are 0, 6 and 18.649 m along B0.
            Assert.Equal(new[] { 0.0, 1.2, 3.7298 }, b0.Terrain.Select(p => p.X));
            // The attributes are joined in this tag order.
            Assert.Equal("Przekrój w km 1+010 Most Poziom porównawczy = 95.00 1:500 1:200 Wał przeciwpowodziowy Odległości [m]",
                string.Join(" ", new[] { "KM", "OPIS", "POZIOM", "SKALAPOZIOMA", "SKALAPIONOWA", "OBIEKT", "ODLEGLOSCI" }.Select(t => b1.Attributes[t])));
            Assert.Equal("Przekrój w km 1+030 Przepust", b0.Attributes["KM"] + " " + b0.Attributes["OPIS"]);
            Assert.Contains("BaseLevel=95", File.ReadAllText(MemPath));
        }

        [Fact]
        public void DrawOrthoCrossectionMeasuresOnTheChordWithTheSettingsRememberedInTheMemFile()
        {
            using (new Dialogs(ChooseTemplate))
            {
                PluginHost.Start(Drawing, "DTM:DrawCrossection", "Rzeczywisty", "10,-5", "", "ESC");
            }
            // Clearing Mem forces the next run to load settings from the file, so a shown level of
            // 95 proves the file was read.
            DrawCrossectionWithConfig_cmd.Mem = null;
            double shownLevel = 0;

            using (new Dialogs(dialog =>
            {
                shownLevel = ((DTM.UI.Profile_dlg)dialog).Config.BaseLevel;
                Draw(dialog);
            }))
            {
                // the cross-section axes selected before the command (pick-first)
                new PluginHost { PickFirst = new[] { new TypedValue(8, "DTM_CrossSection_Axis") } }.Run(Drawing, "DTM:DrawOrthoCrossection", "Ortogonalny", "ESC");
            }

            // The dialog opened with the level saved by the first run.
            Assert.Equal(95, shownLevel);
            var b0 = Sections().Single(s => s.Attributes["KM"] == "Przekrój w km 1+030");
            // B0 bends: its points 7, 3, 8 lie 0, 5.86 and 18.44 m along the chord from 7 to 8
            Assert.Equal(new[] { (0.0, 3.4), (1.1714, 4.0), (3.6878, 4.7) }, b0.Terrain);
            Assert.Equal(new[] { "101.80", "103.00", "104.40", "0.00", "5.86", "18.44" }, b0.Labels);
            Assert.Equal("Przekrój w km 1+030", b0.Attributes["KM"]);
        }

        [Fact]
        public void DrawCrossectionStopsAtEscOrCancelAndDrawsNothingWithoutCrossectionAxes()
        {
            var output = "";
            // Handlers are queued in order: the first closes the dialog, the second fills it and
            // draws, and the third only presses Continue_btn.
            using (var dialogs = new Dialogs(dialog => dialog.Close(), ChooseTemplate, Draw))
            {
                // Run 1 is cancelled at the mode prompt and run 2 by the closed dialog. Run 3
                // reaches the axis prompt and gets ESC. Run 4 picks 20,0, which finds no axis, and
                // ends the selection.
                output = PluginHost.Start(Drawing,
                    "DTM:DrawCrossection", "ESC",
                    "DTM:DrawCrossection", "Rzeczywisty",
                    "DTM:DrawCrossection", "Rzeczywisty", "ESC",
                    "DTM:DrawCrossection", "Rzeczywisty", "20,0", "");
                // Each of the three handlers was used.
                Assert.Equal(0, dialogs.Left);
            }

            Assert.Empty(Sections());
            // Splitting yields one more piece than there are matches, so three pieces plus one
            // mean runs 2 to 4 all asked for axes, even though run 2 was stopped by its closed
            // dialog.
            Assert.Equal(3, output.Split(new[] { "Wybierz osie przekrojów:" }, StringSplitOptions.None).Length - 1);
            // No run ever reached the placement prompt.
            Assert.DoesNotContain("Wskaż położenie przekroju", output);
        }

        [Fact]
        public void ChangeLevelShiftsTheTerrainAndRewritesTheBaseLevel()
        {
            using (new Dialogs(ChooseTemplate))
            {
                // After the section is drawn at 0,-30, ChangeLevel gets the new level 100 and then
                // the points 0,-30 and 20,0.
                PluginHost.Start(Drawing, "DTM:DrawCrossection", "Rzeczywisty", "10,-5", "", "0,-30",
                    "DTM:ChangeLevel", "100", "0,-30", "20,0", "");
            }

            var b1 = Sections().Single();
            // Raising the base level by 5 m lowers the terrain by 5 × 0.5 = 2.5 at 1:200, so 2.25
            // becomes -0.25, 3.0 becomes 0.5 and 3.6 becomes 1.1.
            Assert.Equal(new[] { (0.0, -0.25), (2.0, 0.5), (3.6, 1.1) }, b1.Terrain);
            Assert.Equal("Poziom porównawczy = 100.00", b1.Attributes["POZIOM"]);
        }

        [Fact]
        public void RescaleCrossectionStretchesTheContentsToTheScaleChosenInTheDialog()
        {
            using (new Dialogs(ChooseTemplate, scales =>
            {
                // The section is drawn at 1:500, and 1:250 is chosen here.
                Dialogs.Find<ComboBox>(scales, "Values").SelectedItem = "1:250";
                Dialogs.Find<Button>(scales, "OK").PerformClick();
            }))
            {
                PluginHost.Start(Drawing, "DTM:DrawCrossection", "Rzeczywisty", "10,-5", "", "0,-30",
                    "DTM:RescaleCrossection", "20,0", "0,-30", "");
            }

            var b1 = Sections().Single();
            // Going from 1:500 to 1:250 doubles every X, while Y keeps the vertical scale.
            Assert.Equal(new[] { (0.0, 2.25), (4.0, 3.0), (7.2, 3.6) }, b1.Terrain);
            Assert.Equal(new[] { 7.2, 7.2, 7.2 }, b1.HorizontalEnds);
            Assert.Equal("1:250", b1.Attributes["SKALAPOZIOMA"]);
        }

        [Fact]
        public void ChangeLevelAndRescaleStopAtEscOrAClosedScaleDialogAndAskAgainWhenNothingIsChosen()
        {
            var message = "";
            using (var dialogs = new Dialogs(ChooseTemplate, scales =>
            {
                // Leaving nothing selected makes OK show an error box, and the nested handler
                // records that box's title.
                Dialogs.Find<ComboBox>(scales, "Values").SelectedIndex = -1;
                using (new Dialogs(box =>
                {
                    message = box.Text;
                    box.Close();
                }))
                {
                    Dialogs.Find<Button>(scales, "OK").PerformClick();
                }
                // Closing the scale dialog ends RescaleCrossection without changes.
                scales.Close();
            }))
            {
                // ChangeLevel is cancelled at its first prompt with ESC.
                PluginHost.Start(Drawing, "DTM:DrawCrossection", "Rzeczywisty", "10,-5", "", "0,-30",
                    "DTM:ChangeLevel", "ESC", "DTM:RescaleCrossection", "0,-30");
                Assert.Equal(0, dialogs.Left);
            }

            Assert.Equal("Błąd", message);
            var b1 = Sections().Single();
            // Terrain, horizontal scale and base level all match the freshly drawn section.
            Assert.Equal(new[] { (0.0, 2.25), (2.0, 3.0), (3.6, 3.6) }, b1.Terrain);
            Assert.Equal("1:500", b1.Attributes["SKALAPOZIOMA"]);
            Assert.Equal("Poziom porównawczy = 95.00", b1.Attributes["POZIOM"]);
        }
    }
}
