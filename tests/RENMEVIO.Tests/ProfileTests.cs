using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using RENMEVIO.Commands;
using Xunit;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Tests
{
    // J23 DTM:DrawProfile on tests/data/profile.dwg: axis 2A0 through points 1-4 ((0,0,100) .. (30,0,103), 2-D km 0, 10, 20,
    // 30), Przedwale edge 2B0 through 5 (10,10,104.5) and 7 (30,10,103.8), Zawale edge 2C0 through 8 (0,-10,99.6) and
    // 6 (20,-10,105.25), a description "Przepust" on point 3. Template Templates\Profile\DTM_Profile_Frame.dwg: label rows
    // at y -1.5 (axis), -4.5 (Przedwale), -7.5 (Zawale), -10.5 (km). At 1:100 / 1:100 and base level 95 a drawn point is
    // (km, Z - 95); edges and the description take the 3-D km of the 3-D closest axis point (10.4, 30.15; 0, 20.42; 20.1).
    public class ProfileTests
    {
        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time, so the sample drawing
        /// is found beside the sources, not beside the build output.
        /// </summary>
        private static string Sample([CallerFilePath] string source = "") =>
            Path.Combine(Path.GetDirectoryName(source), "..", "data", "profile.dwg");

        /// <summary>
        /// Paths are taken from the plug-in's own directory, where its Templates and Appdata
        /// folders are looked up.
        /// </summary>
        private static string Beside(params string[] parts) =>
            Path.Combine(new[] { Path.GetDirectoryName(PluginHost.PluginPath) }.Concat(parts).ToArray());

        // No remembered settings: no mem file, and a new run of the program (Mem is kept per run).
        private static void Forget()
        {
            // File.Delete does nothing when the file is absent, so a first run needs no check.
            File.Delete(RENMEVIO_Application.AppDataPath + @"UI\Profile_dlg.mem");
            DrawProfile_cmd.Mem = null;
        }

        private static void Click(Form form, string button) => Dialogs.Find<Button>(form, button).PerformClick();

        /// <summary>
        /// Posted to the dialog's message loop, so the click runs after the Dialogs handler has
        /// returned and the form is live.
        /// </summary>
        private static void Later(Form form, Action action) => form.BeginInvoke(action);

        // Works the dialog once a nested dialog has closed and its caller has done its part.
        private static void When(Func<bool> ready, Action action)
        {
            // A WinForms timer ticks from the message loop. It is disposed before the action runs
            // because the action may open a modal dialog, whose own loop would otherwise fire
            // further ticks and repeat the action.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                if (ready())
                {
                    timer.Dispose();
                    action();
                }
            };
            timer.Start();
        }

        private static bool HasTemplate(Form form) => Dialogs.Find<PropertyGrid>(form).SelectedObject != null;

        private static bool DrawEnabled(Form form) => Dialogs.Find<Button>(form, "Continue_btn").Enabled;

        // The file dialog (under mono a managed form): the path typed in, then the accept button.
        private static void Choose(Form form, string path, string accept = "Open")
        {
            // The file name box is taken to be the first combo with an editable drop-down.
            Dialogs.All(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            Dialogs.All(form).OfType<Button>().First(b => b.Text == accept).PerformClick();
        }

        private static GridItem Row(Form form, string label)
        {
            var item = Dialogs.Find<PropertyGrid>(form).SelectedGridItem;
            // The selected row may sit at any depth, so the walk climbs to the root first.
            while (item.Parent != null)
            {
                item = item.Parent;
            }
            // Only rows two levels below the root (a property inside a category) are searched.
            // First throws when no row has the label.
            return item.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).First(i => i.Label == label);
        }

        // A value typed into the grid's row (converted as the grid converts it).
        private static void Set(Form form, string label, string text)
        {
            var row = Row(form, label);
            // The converter parses the text as the grid would, e.g. "1:100" into the factor's
            // type.
            row.PropertyDescriptor.SetValue(Dialogs.Find<PropertyGrid>(form).SelectedObject, row.PropertyDescriptor.Converter.ConvertFromString(text));
        }

        private static string Shown(Form form, string label)
        {
            var row = Row(form, label);
            // Converted back to text, so the result is what the grid shows, e.g. "Elementów: 1".
            return row.PropertyDescriptor.Converter.ConvertToString(row.Value);
        }

        // The row's "..." button: its editor, as the grid calls it.
        private static void Pick(Form form, string label)
        {
            // The value EditValue returns is never assigned back, so the rows checked afterwards
            // show only what the editor itself stored.
            var row = Row(form, label);
            ((UITypeEditor)row.PropertyDescriptor.GetEditor(typeof(UITypeEditor))).EditValue((ITypeDescriptorContext)row, (IServiceProvider)row, row.Value);
        }

        private static List<BlockReference> Profiles(Transaction tr)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            var ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
            // Only references whose block name starts with "DTM_Profil_" count as drawn profiles.
            return ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().Where(r => r.Name.StartsWith("DTM_Profil_")).ToList();
        }

        /// <summary>
        /// Invariant culture with at most two decimals, trailing zeros dropped, so float noise is
        /// hidden: P(10.4, 9.5) is "10.4,9.5" and P(50, 0) is "50,0".
        /// </summary>
        private static string P(double x, double y) => FormattableString.Invariant($"{x:0.##},{y:0.##}");

        [Fact]
        public void DrawProfileDrawsTheTemplateBlockWithAxisEdgesLabelsAndAttributes()
        {
            Forget();
            Form dlg = null;
            string output;
            using (new Dialogs(
                f => Later(dlg = f, () => Click(f, "SelectTemplate_btn")),
                f =>
                {
                    Choose(f, Beside("Templates", "Profile", "DTM_Profile_Frame.dwg"));
                    // Rows exist only once the template is in the grid, so nothing is set before
                    // then.
                    When(() => HasTemplate(dlg), () =>
                    {
                        Click(dlg, "SelectProfileItems_btn");
                        Set(dlg, "Poziom bazowy", "95");
                        Set(dlg, "Współczynnik X", "1:100");
                        Set(dlg, "Współczynnik Y", "1:100");
                        Set(dlg, "TYTUL", "Przekrój podłużny");
                        Click(dlg, "Import_Attributes_btn");
                    });
                },
                f =>
                {
                    Choose(f, Beside("Appdata", "DaneLokalizacyjne", "Przyklad.cfg"));
                    // OBIEKT leaves its default "nazwa obiektu" only once the cfg import has
                    // filled it.
                    When(() => Shown(dlg, "OBIEKT") != "nazwa obiektu", () => Click(dlg, "Continue_btn"));
                }))
            {
                // A crossing window over every object in the sample (x 0..30, y -10..10), an empty
                // answer to end the selection, then the insertion point.
                output = PluginHost.Start(Sample(), "DTM:DrawProfile", "C -1,-11 31,11", "", "50,0");
            }

            Assert.Contains("Wskaż położenie profilu", output);
            using (var tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                var profile = Assert.Single(Profiles(tr));
                Assert.Equal(P(50, 0), P(profile.Position.X, profile.Position.Y));
                var attributes = profile.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)tr.GetObject(id, OpenMode.ForRead)).ToDictionary(a => a.Tag, a => a.TextString);
                Assert.Equal("Przekrój podłużny", attributes["TYTUL"]);
                Assert.Equal("Wał przeciwpowodziowy rzeki Wisły", attributes["OBIEKT"]);
                Assert.Equal("Skala 1:100 / 1:100", attributes["SKALA"]);
                Assert.Equal("km 0+000 - 0+030", attributes["ZAKRES"]);
                Assert.Equal("Poz. por. 95.00 m n.p.m.", attributes["POZIOM"]);
                Assert.Equal("Odległości [m]", attributes["KM"]);
                Assert.Equal("Rzędne korony [m n.p.m.]", attributes["KORONA"]);

                var inside = ((BlockTableRecord)tr.GetObject(profile.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).ToList();
                var lines = inside.OfType<Polyline>().Select(l => string.Join(" ", Enumerable.Range(0, l.NumberOfVertices).Select(i => P(l.GetPoint2dAt(i).X, l.GetPoint2dAt(i).Y)))).ToList();
                // Axis at (km, Z - 95): 100 gives 5 at km 0 and 103 gives 8 at km 30.
                Assert.Contains("0,5 10,6 20,7 30,8", lines);
                // Przedwale: 104.5 - 95 = 9.5 at km 10.4, and 103.8 - 95 = 8.8 at km 30.15.
                Assert.Contains("10.4,9.5 30.15,8.8", lines);
                // Zawale: 99.6 - 95 = 4.6 at km 0, and 105.25 - 95 = 10.25 at km 20.42.
                Assert.Contains("0,4.6 20.42,10.25", lines);
                Assert.Contains("-30,-12 30,-12", lines);
                // A vertical from the axis at km 20 (102 - 95 = 7) down to the base level.
                Assert.Contains("20,7 20,0", lines);
                // Sorted, so the assertion does not depend on the order in which the texts were
                // drawn.
                var labels = inside.OfType<MText>().Select(t => P(t.Location.X, t.Location.Y) + " " + t.Contents).OrderBy(s => s).ToList();
                Assert.Equal(new[]
                {
                    "0,-1.5 100.00", "0,-10.5 0", "0,-7.5 99.60", "10,-1.5 101.00", "10,-10.5 10", "10.4,-4.5 104.50",
                    "20,-1.5 102.00", "20,-10.5 20", "20.1,0.2 Przepust", "20.42,-7.5 105.25", "30,-1.5 103.00", "30,-10.5 30",
                    "30.15,-4.5 103.80",
                }, labels);
                Assert.DoesNotContain(inside.OfType<Line>(), l => l.StartPoint.X == -1); // the template's vertical line format
            }
        }

        [Fact]
        public void WrongKindIsAskedNothingAssignedCannotDrawEscErasesAndTheSettingsComeBackInANewRun()
        {
            Forget();
            Form dlg = null;
            var seen = new List<string>();
            string output;
            // Answers every question dialog with No and records its title.
            void No(Form f)
            {
                seen.Add(f.Text); // the question IDS_Profile_InvalidKind_prompt, title IDS_Question
                Dialogs.All(f).OfType<Button>().First(b => b.Text == "No").PerformClick();
            }
            using (new Dialogs(
                f => Later(dlg = f, () => Click(f, "SelectTemplate_btn")),
                f =>
                {
                    Choose(f, Beside("Templates", "Profile", "DTM_Profile_Frame.dwg"));
                    When(() => HasTemplate(dlg), () =>
                    {
                        seen.Add("draw " + DrawEnabled(dlg));
                        Pick(dlg, "KORONA");
                        seen.Add(Shown(dlg, "KORONA") + " " + DrawEnabled(dlg));
                        Pick(dlg, "KORONA");
                        seen.Add(Shown(dlg, "KORONA") + " " + DrawEnabled(dlg));
                        // the axis, now KORONA's, lies on the locked temporary layer while ZAWALE is picked
                        Pick(dlg, "ZAWALE");
                        seen.Add(Shown(dlg, "ZAWALE"));
                        Set(dlg, "Poziom bazowy", "95");
                        Set(dlg, "Współczynnik X", "1:100");
                        Click(dlg, "Continue_btn");
                    });
                },
                No, No))
            {
                // 20,10 lies on the Przedwale edge between points 5 and 7, a wrong kind for
                // KORONA, so the question comes up and No keeps it out. 5,0 then picks the axis.
                // The second 5,0 goes to ZAWALE. ESC ends the position prompt.
                output = PluginHost.Start(Sample(), "DTM:DrawProfile", "20,10", "", "5,0", "", "5,0", "", "ESC");
            }
            Assert.Contains("Wskaż położenie profilu", output);
            using (var tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                Assert.Empty(Profiles(tr));
            }

            // Only Mem is reset. The mem file written by the first run stays, so the values seen
            // next come from it.
            DrawProfile_cmd.Mem = null;
            var exported = Path.Combine(Path.GetTempPath(), "renmevio-profile-attributes.cfg");
            File.Delete(exported);
            using (new Dialogs(
                f => Later(dlg = f, () =>
                {
                    // "95 1:100 Elementów: 1 Dodaj True": the remembered level, X factor and
                    // KORONA. With ZAWALE empty, drawing is still allowed.
                    seen.Add(string.Join(" ", Shown(f, "Poziom bazowy"), Shown(f, "Współczynnik X"), Shown(f, "KORONA"), Shown(f, "ZAWALE"), DrawEnabled(f)));
                    Click(f, "newProfil_btn");
                    seen.Add("cleared " + DrawEnabled(f));
                    Click(f, "Export_Attributes_btn");
                }),
                f =>
                {
                    Choose(f, exported, "Save");
                    // Closed only after the export file is written. Closing the dialog ends the
                    // command before any position prompt.
                    When(() => File.Exists(exported), () => dlg.Close());
                }))
            {
                output = PluginHost.Start(Sample(), "DTM:DrawProfile");
            }

            Assert.Equal(new[]
            {
                "draw False", "Pytanie", "Dodaj False",
                "Elementów: 1 True", "Dodaj", "95 1:100 Elementów: 1 Dodaj True", "cleared False",
            }, seen);
            // TYTUL was set in neither run, so the export carries its default.
            Assert.Contains("TYTUL=Profil podłużny", File.ReadAllLines(exported));
            Assert.DoesNotContain("Wskaż położenie profilu", output);
            using (var tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                Assert.Empty(Profiles(tr));
            }
        }
    }
}
