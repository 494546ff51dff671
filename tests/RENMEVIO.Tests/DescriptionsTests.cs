/*
 * Checks the description commands, which work with multileaders tied to survey points. Run and
 * RunOn execute a command script, then gather every MLeader in model space, in drawing order, into
 * a Description holding its text, layer, style, arrow block names, tag, first and last leader
 * vertex, text rotation and background fill. Most tests prefix their script with Draw, which makes
 * descriptions A, B and C, and then index the results as all[0..2]. The import tests build xlsx
 * workbooks with ClosedXML and answer the file and message dialogs through Dialogs steps, in the
 * order the command opens them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace RENMEVIO.Tests
{
    // J15-J20: point descriptions (multileaders) on tests/data/points.dwg (points 1 (0,0,100), 2 (10,0,101), 3 (20,0,102),
    // 4 (30,0,103) ...). Three descriptions are drawn first: A from point 1 to (0,20), B from 2 to (10,30), C from 3 to (20,40);
    // a pick a little inside the top of a text picks its description, (30,0) picks point 4.
    public class DescriptionsTests
    {
        /// <summary>
        /// Resolved from the plugin's folder, four levels up into the data folder.
        /// </summary>
        private static readonly string Points = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(PluginHost.PluginPath), "../../../../data/points.dwg"));

        /// <summary>
        /// 0.3,0.2 snaps to point 1 and 10.4,-0.3 to point 2, while 20,0 is on point 3. Each pick
        /// is followed by the text position and the text, and the final empty answer ends the loop.
        /// </summary>
        private static readonly string[] Draw = { "DTM:Description", "0.3,0.2", "0,20", "A", "10.4,-0.3", "10,30", "B", "20,0", "20,40", "C", "" };

        /// <summary>
        /// PickPoint4 is on point 4 and not on any text, so a command must skip it.
        /// </summary>
        private const string PickA = "0.8,19.5", PickB = "10.8,29.5", PickC = "20.8,39.5", PickPoint4 = "30,0";

        private class Description
        {
            public string Text, Layer, Style, StyleArrow, Arrow, Tag;
            public Point3d First, Last;
            public double Rotation;
            public bool Background;
        }

        /// <summary>
        /// Joins several scripts into one, for example Draw followed by an editing command's
        /// answers.
        /// </summary>
        private static string[] Lines(params string[][] parts) => parts.SelectMany(p => p).ToArray();

        private static List<Description> Run(params string[] lines) => RunOn(Points, lines);

        private static List<Description> RunOn(string drawing, params string[] lines)
        {
            PluginHost.Start(drawing, lines);
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                // Gives null for a null id or an id that is not a block record, so a description
                // with the default arrowhead reads back as null.
                string Name(ObjectId id) => id.IsNull ? null : (tr.GetObject(id, OpenMode.ForRead) as BlockTableRecord)?.Name;
                return space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<MLeader>().Select(m =>
                {
                    var style = (MLeaderStyle)tr.GetObject(m.MLeaderStyle, OpenMode.ForRead);
                    return new Description
                    {
                        Text = m.MText.Contents, Layer = m.Layer, Style = style.Name, StyleArrow = Name(style.ArrowSymbolId), Arrow = Name(m.ArrowSymbolId),
                        Tag = m.GetXDataForApplication("ProfileSet")?.Cast<TypedValue>().ElementAt(1).Value as string, First = m.GetFirstVertex(0), Last = m.GetLastVertex(0),
                        Rotation = m.MText.Rotation, Background = m.MText.BackgroundFill,
                    };
                }).ToList();
            }
        }

        /// <summary>
        /// IsEqualTo uses the default geometry tolerance; the actual point is the failure message.
        /// </summary>
        private static void At(double x, double y, double z, Point3d p) => Assert.True(p.IsEqualTo(new Point3d(x, y, z)), p.ToString());

        [Fact]
        public void DescriptionSnapsToTheNearestPointAndRunsMleaderUntilEnter()
        {
            var all = Run(Draw);

            Assert.Equal(new[] { "A", "B", "C" }, all.Select(d => d.Text));
            At(0, 0, 100, all[0].First);
            At(10, 0, 101, all[1].First);
            // The arrow end takes the survey point's height (101 for point 2), but the text end
            // stays at the picked z of 0.
            At(10, 30, 0, all[1].Last);
            Assert.All(all, d => Assert.Equal("DTM_Description", d.Layer));
            Assert.All(all, d => Assert.Equal("ItemTag=RENMEVIO_Description", d.Tag));
        }

        private static string Workbook(string name, params string[][] rows)
        {
            // Row r of rows lands on sheet row r + 1, so the first array is the header row.
            var path = Path.Combine(Path.GetTempPath(), "renmevio-tests", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("Opisy");
                for (var r = 0; r < rows.Length; r++)
                    for (var c = 0; c < rows[r].Length; c++)
                        sheet.Cell(r + 1, c + 1).Value = rows[r][c];
                book.SaveAs(path);
            }
            return path;
        }

        // The open-file dialog (Mono's managed form): the path typed into the box beside "File name:", then Open.
        private static Action<Form> OpenFile(string path) => form =>
        {
            var label = Dialogs.All(form).OfType<Label>().First(l => l.Text == "File name:");
            // The combo box nearest in height to the "File name:" label is the file name box.
            Dialogs.All(form).OfType<ComboBox>().OrderBy(c => Math.Abs(c.Top - label.Top)).First().Text = path;
            form.AcceptButton.PerformClick();
        };

        [Fact]
        public void ImportDescriptionsMakesOneForEachRowOfAKnownPointInTheTemplatesStyle()
        {
            // Only the rows for points 1 and 3 name points in the drawing; the 99 row is skipped,
            // which is why the message reports 2.
            var xlsx = Workbook("opisy.xlsx", new[] { "Nr", "Opis", "Uwagi" }, new[] { "1", "P1/S2", "x" }, new[] { "3", "Studnia" }, new[] { "99", "Brak" });
            string message = null;
            List<Description> all;
            // The steps answer dialogs in opening order: the file dialog first, then the message
            // box that reports the count.
            using (new Dialogs(OpenFile(xlsx), box =>
            {
                // the text the message box shows (Mono's MessageBoxForm paints it from msgbox_text), then OK
                message = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box) as string;
                box.AcceptButton.PerformClick();
            }))
                all = Run("DTM:ImportDescriptions");

            Assert.Equal("Zaimportowano opisów: 2", message);
            Assert.Equal(new[] { "P1/S2", "Studnia" }, all.Select(d => d.Text));
            At(20, 0, 102, all[1].First);
            // In this run, point 3's text sits 10 right and 5 up from the point, at the point's
            // height of 102.
            At(30, 5, 102, all[1].Last);
            Assert.All(all, d =>
            {
                Assert.Equal("DTM_Description_Opis", d.Layer);
                Assert.Equal("RENMEVIO_Opisy", d.Style);
                Assert.Equal("_RENMEVIO_Arrow", d.StyleArrow);
                Assert.True(d.Background);
                Assert.Equal("ItemTag=RENMEVIO_Description", d.Tag);
            });
        }

        [Fact]
        public void ImportDescriptionsGivesTheStyleTheDefaultArrowheadOfTheTemplatesStyle()
        {
            // the template's style without an arrow block (the default arrowhead), in a drawing whose current style has one
            var template = Path.Combine(Path.GetDirectoryName(PluginHost.PluginPath), "Templates", "Descriptions", "RENMEVIO_Opisy.dwg");
            var text = File.ReadAllText(template);
            var drawing = Path.Combine(Path.GetTempPath(), "renmevio-tests", "kropka.dwg");
            // The drawing's current multileader style Kropka has the arrow block _Dot, so an
            // imported style that copied the current one would show it.
            File.WriteAllText(drawing, File.ReadAllText(Points).Replace("<Drawing>", "<Drawing mleaderstyle=\"Kropka\"><Block name=\"_Dot\" /><MLeaderStyle name=\"Kropka\" arrowBlock=\"_Dot\" />"));
            // Removing the attribute leaves the template style with the default arrowhead; the
            // finally block restores the file even if the run throws.
            File.WriteAllText(template, text.Replace(" arrowBlock=\"_RENMEVIO_Arrow\"", ""));
            List<Description> all;
            try
            {
                using (new Dialogs(OpenFile(Workbook("kropka.xlsx", new[] { "Nr", "Opis" }, new[] { "2", "Rów" })), box => box.AcceptButton.PerformClick()))
                    all = RunOn(drawing, "DTM:ImportDescriptions");
            }
            finally
            {
                File.WriteAllText(template, text);
            }

            Assert.Equal("RENMEVIO_Opisy", Assert.Single(all).Style);
            // Null means the imported style kept the default arrowhead and did not pick up _Dot.
            Assert.Null(all[0].StyleArrow);
        }

        [Fact]
        public void ImportDescriptionsDoesNothingWhenTheDialogIsCancelledOrNoHeaderMatches()
        {
            // No Opis header, so nothing in this workbook can be imported.
            var other = Workbook("uwagi.xlsx", new[] { "Nr", "Uwagi" }, new[] { "1", "x" });
            // The first run's dialog is cancelled and the second run gets this workbook; Left
            // reaching 0 shows both runs opened the file dialog.
            var dialogs = new Dialogs(form => Dialogs.All(form).OfType<Button>().First(b => b.Text == "Cancel").PerformClick(), OpenFile(other));
            using (dialogs)
            {
                Assert.Empty(Run("DTM:ImportDescriptions", "DTM:ImportDescriptions"));
                Assert.Equal(0, dialogs.Left);
            }
        }

        [Fact]
        public void AlignLaysThePickedDescriptionsInAColumnUnderTheBaseOne()
        {
            // The pick of point 4 is ignored, and A becomes the base. C and then B are stacked
            // under it 4.5 apart in pick order: A stays at (0,20), C goes to (0,15.5) and B to
            // (0,11).
            var all = Run(Lines(Draw, new[] { "DTM:Descriptions_Align", PickPoint4, PickA, PickC, PickPoint4, PickB, "" }));

            At(0, 20, 0, all[0].Last);
            At(0, 15.5, 0, all[2].Last);
            At(0, 11, 0, all[1].Last);
            // Only the text end moves, and B's arrow point stays on point 2.
            At(10, 0, 101, all[1].First);
        }

        [Fact]
        public void ArrowRemovesTheArrowheadsOfThePickedDescriptions()
        {
            // A and C get the _NONE block; B, not picked, keeps the default (null).
            var all = Run(Lines(Draw, new[] { "DTM:Descriptions_Arrow", PickA, PickPoint4, PickC, "" }));

            Assert.Equal(new[] { "_NONE", null, "_NONE" }, all.Select(d => d.Arrow));
        }

        [Fact]
        public void RotateTurnsTheBaseTextWithTheJigAndThePickedOnesLikeIt()
        {
            // C is the base, and the jig point 20,50 lies straight above C's text at (20,40),
            // which gives a rotation of π/2. A is then turned the same way, while B, not picked,
            // stays at 0.
            var all = Run(Lines(Draw, new[] { "DTM:Rotate", PickPoint4, PickC, "20,50", PickA, "" }));

            Assert.Equal(new[] { Math.Round(Math.PI / 2, 9), 0, Math.Round(Math.PI / 2, 9) }, all.Select(d => Math.Round(d.Rotation, 9)));
        }

        [Fact]
        public void MoveManyMovesThePickedTextsAndLeavesTheArrowPoints()
        {
            // The selection ends at the empty answer, and the move runs from 0,20 to 5,25, a shift
            // of (5,5). A goes from (0,20) to (5,25) and B from (10,30) to (15,35), while C, not
            // picked, stays.
            var all = Run(Lines(Draw, new[] { "DTM:MoveMany", PickA, PickB, PickPoint4, "", "0,20", "5,25" }));

            At(5, 25, 0, all[0].Last);
            At(15, 35, 0, all[1].Last);
            At(20, 40, 0, all[2].Last);
            At(0, 0, 100, all[0].First);
            At(10, 0, 101, all[1].First);
        }

        [Fact]
        public void EscOrEnterAtThePromptsLeavesTheDescriptionsAsTheyWere()
        {
            // The first Description run is broken off with ESC, so the only texts afterwards are
            // Draw's A, B and C. Each editing command is then ended by ESC or Enter at one of its
            // prompts.
            var all = Run(Lines(new[] { "DTM:Description", "0,0", "0,20", "ESC", "10,0", "", "" }, Draw, new[]
            {
                "DTM:Descriptions_Align", "ESC", "DTM:Descriptions_Align", PickA, "ESC",
                "DTM:Rotate", "", "DTM:Rotate", PickA, "ESC", PickB, "",
                "DTM:MoveMany", PickA, "", "ESC", "DTM:MoveMany", PickA, "", "0,20", "ESC",
                "DTM:Descriptions_Arrow", PickA, "ESC",
            }));

            Assert.Equal(new[] { "A", "B", "C" }, all.Select(d => d.Text));
            At(0, 20, 0, all[0].Last);
            At(10, 30, 0, all[1].Last);
            Assert.All(all, d => Assert.Equal(0, d.Rotation));
            Assert.All(all, d => Assert.Null(d.Arrow));
        }
    }
}
