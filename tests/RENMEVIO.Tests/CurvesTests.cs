/*
 * Drives the DTM curve commands through PluginHost.Start with a scripted list of picks, keywords
 * and typed answers, then reads the active drawing back. Drawn turns every model space entity
 * except the point blocks into one "layer | vertices | ProfileSet values" string, so a single
 * Assert.Equal checks layer, geometry, vertex order and tags together. Layer reports a layer's
 * color index and linetype. Both readers use the active document, so they run only after a command
 * script. The drawings are text files, and some tests write altered copies or briefly edit the map
 * template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Tests
{
    // J8-J14, J31, J32: axes, edges and crossection axes through the survey points of tests/data/points.dwg:
    // 1 (0,0,100), 2 (10,0,101), 3 (20,0,102), 4 (30,0,103), 5 (10,10,104.5), 6 (20,-10,105.25).
    public class CurvesTests
    {
        private static string Here => Path.GetDirectoryName(typeof(CurvesTests).Assembly.Location);

        /// <summary>
        /// From an output folder such as tests/RENMEVIO.Tests/bin/Debug/net48, four levels up is
        /// tests, which gives tests/data/points.dwg.
        /// </summary>
        private static string Points => Path.GetFullPath(Path.Combine(Here, "../../../../data/points.dwg"));

        // points.dwg plus a line at y=-5 and a 3D polyline at y=5, neither of them a DTM item.
        private static string WithLines()
        {
            // A fixed temp name, so each call overwrites the same copy and every caller starts
            // from a fresh one.
            var path = Path.Combine(Path.GetTempPath(), "curves_lines.dwg");
            // Spliced in just before the closing ModelSpace tag, the line and polyline follow the
            // point blocks in drawing order and carry no ProfileSet xdata.
            File.WriteAllText(path, File.ReadAllText(Points).Replace("</ModelSpace>",
                "<Line start=\"0,-5\" end=\"30,-5\" /><Polyline3d><Vertex position=\"0,5,0\" /><Vertex position=\"30,5,0\" /></Polyline3d></ModelSpace>"));
            return path;
        }

        // Every model space entity but the point blocks: "layer | vertices | ProfileSet xdata", in drawing order.
        private static List<string> Drawn()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                // Skip(1) leaves out the first xdata value, and an entity without ProfileSet xdata
                // gets an empty last part, as in "0 | 0,-5,0 30,-5,0 | ".
                return space.Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).Where(e => !(e is BlockReference))
                    .Select(e => e.Layer + " | " + string.Join(" ", Vertices(e, tr)) + " | "
                        + string.Join(";", e.GetXDataForApplication("ProfileSet")?.Cast<TypedValue>().Skip(1).Select(v => v.Value) ?? new object[0]))
                    .ToList();
            }
        }

        /// <summary>
        /// Anything that is not a Polyline3d is cast to Line, so only those two kinds can be
        /// summarised. Coordinates print invariant with up to two decimals: (20,-10,105.25) gives
        /// "20,-10,105.25" and 10.0 gives "10".
        /// </summary>
        private static IEnumerable<string> Vertices(Entity e, Transaction tr) =>
            (e is Polyline3d p ? p.Cast<ObjectId>().Select(v => ((PolylineVertex3d)tr.GetObject(v, OpenMode.ForRead)).Position) : new[] { ((Line)e).StartPoint, ((Line)e).EndPoint })
            .Select(q => FormattableString.Invariant($"{q.X:0.##},{q.Y:0.##},{q.Z:0.##}"));

        private static string Layer(string name)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var layer = (LayerTableRecord)tr.GetObject(((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead))[name], OpenMode.ForRead);
                return layer.Color.ColorIndex + " " + ((LinetypeTableRecord)tr.GetObject(layer.LinetypeObjectId, OpenMode.ForRead)).Name;
            }
        }

        [Fact]
        public void AxisSnapsToPointsTakesNumbersUndoesAndStoresBaseKm()
        {
            // The picks 0.3,0.2 and 10.2,0.1 snap to points 1 and 2, and 20,-10 takes point 6.
            // Cofnij drops point 6 again, NU with 3-4 adds points 3 and 4, Kilometraz 12.5 sets
            // the base kilometrage, and the empty answer ends the command.
            PluginHost.Start(Points, "DTM:Axis", "0.3,0.2", "10.2,0.1", "20,-10", "Cofnij", "NU", "3-4", "Kilometraz", "12.5", "");

            Assert.Equal(new[] { "DTM_Axis_Korona | 0,0,100 10,0,101 20,0,102 30,0,103 | ItemTag=RENMEVIO_Axis;BaseKm=12.5" }, Drawn());
            Assert.Equal("1 DASHDOT", Layer("DTM_Axis_Korona"));
        }

        [Fact]
        public void EdgeLandsOnTheLayerOfTheKindItsKeywordNames()
        {
            // NU with "1-2, 6" takes points 1, 2 and 6, the empty answer ends the picking, and PR
            // answers the kind prompt, which puts the edge on the Przedwale layer.
            var output = PluginHost.Start(Points, "DTM:Edge", "NU", "1-2, 6", "", "PR");

            Assert.Contains("Rodzaj krawędzi [PRzedwale/Zawale] lub podaj nazwę:", output);
            Assert.Equal(new[] { "DTM_Edge_Przedwale | 0,0,100 10,0,101 20,-10,105.25 | ItemTag=RENMEVIO_Edge" }, Drawn());
            Assert.Equal("4 Continuous", Layer("DTM_Edge_Przedwale"));
        }

        [Fact]
        public void ManualCrossectionAxisGoesThroughThePickedPointsOnly()
        {
            // The picks lie on points 6 and 2; the curve keeps that pick order and takes the
            // heights of those points.
            PluginHost.Start(Points, "DTM:MANUALMARKCS", "20,-10", "10,0", "");

            Assert.Equal(new[] { "DTM_CrossSection_Axis | 20,-10,105.25 10,0,101 | ItemTag=RENMEVIO_CrossectionAxis" }, Drawn());
        }

        [Fact]
        public void CrossectionAxisTakesThePointsInTheCorridorInOrder()
        {
            // Points 1 to 4 lie on the picked line and are taken in order along it; points 5 and 6
            // lie 10 off it and are left out.
            PluginHost.Start(Points, "DTM:MarkCrossection", "0,0", "30,0", "");

            Assert.Equal(new[] { "DTM_CrossSection_Axis | 0,0,100 10,0,101 20,0,102 30,0,103 | ItemTag=RENMEVIO_CrossectionAxis" }, Drawn());
        }

        [Fact]
        public void EditCurveExtendsThePickedCurveFromItsEnd()
        {
            // EditCurve picks the Zawale edge (points 1 and 2) at 5,0; then 21,1 takes point 3 and
            // NU 4 adds point 4, both appended after point 2.
            PluginHost.Start(Points, "DTM:Edge", "NU", "1-2", "", "Zawale", "DTM:EditCurve", "5,0", "21,1", "NU", "4", "");

            Assert.Equal(new[] { "DTM_Edge_Zawale | 0,0,100 10,0,101 20,0,102 30,0,103 | ItemTag=RENMEVIO_Edge" }, Drawn());
        }

        [Fact]
        public void EditCurveTakesThePreselectedCurveWithoutAsking()
        {
            var edge = Path.Combine(Path.GetTempPath(), "curves_edge.dwg");
            File.WriteAllText(edge, File.ReadAllText(Points).Replace("</ModelSpace>", "<Polyline3d layer=\"DTM_Edge_Zawale\"><Vertex position=\"0,0,100\" />"
                + "<Vertex position=\"10,0,101\" /><XData app=\"ProfileSet\"><Item code=\"1000\" value=\"ItemTag=RENMEVIO_Edge\" /></XData></Polyline3d></ModelSpace>"));

            // The preselection is set to the type-0 value POLYLINE before the run, so the script
            // starts straight at NU 4.
            var output = new PluginHost { PickFirst = new[] { new TypedValue(0, "POLYLINE") } }.Run(edge, "DTM:EditCurve", "NU", "4", "");

            Assert.DoesNotContain("Wybierz oś", output);
            Assert.Equal(new[] { "DTM_Edge_Zawale | 0,0,100 10,0,101 30,0,103 | ItemTag=RENMEVIO_Edge" }, Drawn());
        }

        [Fact]
        public void AddPointInsertsTheVertexIntoTheRightSegment()
        {
            // The axis is points 1, 3 and 4. AddPoint picks it at 15,0, between points 1 and 3,
            // and NU 2 inserts point 2 there. Then 21,-9 takes point 6, which lands between points
            // 3 and 4.
            var output = PluginHost.Start(Points, "DTM:Axis", "NU", "1, 3-4", "", "DTM:AddPoint", "15,0", "NU", "2", "21,-9", "");

            Assert.Contains("Podaj numer punktu: 2", output);
            Assert.Equal(new[] { "DTM_Axis_Korona | 0,0,100 10,0,101 20,0,102 20,-10,105.25 30,0,103 | ItemTag=RENMEVIO_Axis" }, Drawn());
        }

        [Fact]
        public void RemovePointErasesTheVertexAtThePoint()
        {
            // point 2 moved (its vertex follows): its number finds it where it is now
            PluginHost.Start(Points, "DTM:Axis", "NU", "1-4", "", "MOVE", "10,0", "", "10,0", "12,3", "DTM:RemovePoint", "25,0", "NU", "2", "20.5,0.5", "");

            // MOVE shifts point 2 by the vector from 10,0 to 12,3. RemovePoint picks the axis at
            // 25,0, NU 2 removes point 2 from its new place, and 20.5,0.5 removes point 3 by a
            // pick.
            Assert.Equal(new[] { "DTM_Axis_Korona | 0,0,100 30,0,103 | ItemTag=RENMEVIO_Axis" }, Drawn());
        }

        [Fact]
        public void CheckLinePrintsTheCurveAndMarkLineTagsTheSelection()
        {
            var output = PluginHost.Start(WithLines(), "DTM:Axis", "NU", "1-2", "Kilometraz", "7", "", "DTM:dev_CheckLine", "5,0", "");

            // Only the text after the last line prompt is searched, so the match comes from
            // dev_CheckLine's own report, with the base kilometrage 7 shown to two decimals.
            Assert.Contains("Oś: Kilometraż bazowy: 7.00", output.Substring(output.LastIndexOf("Wybierz linie")));

            // On a fresh copy, the picks at 15,-5 and 15,5 select the plain line and the 3D
            // polyline, which both stay on layer 0.
            PluginHost.Start(WithLines(), "DTM:dev_markLine", "15,-5", "15,5", "");

            Assert.Equal(new[] { "0 | 0,-5,0 30,-5,0 | ItemTag=RENMEVIO_CrossectionHorizontalLine", "0 | 0,5,0 30,5,0 | ItemTag=RENMEVIO_CrossectionHorizontalLine" }, Drawn());
        }

        [Fact]
        public void PickingLoopMistakes()
        {
            // One point only, picked or by number: no curve. Unknown numbers skipped, ESC ends the loop and keeps the curve. ESC at the kind: current layer.
            // ESC at EditCurve's curve prompt: ZWCAD's error message, nothing changed.
            var output = PluginHost.Start(Points, "DTM:Axis", "0,0", "", "DTM:Axis", "NU", "1", "", "DTM:Axis", "NU", "1, 99, 3", "ESC", "DTM:Edge", "NU", "5-6", "", "ESC", "DTM:EditCurve", "ESC");

            Assert.Contains("Wybierz oś: ESC\neNullObjectId", output.Replace("\r", ""));

            // Of the three axes, only the one given "1, 99, 3" is drawn, with points 1 and 3. The
            // edge through points 5 and 6 stays on layer 0 after ESC at the kind prompt but is
            // still tagged.
            Assert.Equal(new[] { "DTM_Axis_Korona | 0,0,100 20,0,102 | ItemTag=RENMEVIO_Axis", "0 | 10,10,104.5 20,-10,105.25 | ItemTag=RENMEVIO_Edge" }, Drawn());
        }

        [Fact]
        public void ObjectsThatAreNoDtmCurveAreRejectedOrReasked()
        {
            // AddPoint is offered the plain line, then the untagged 3D polyline, and ESC ends it;
            // EditCurve, dev_CheckLine and Axis with Kilometraz 5 then get picks on the same two
            // objects.
            var output = PluginHost.Start(WithLines(), "DTM:AddPoint", "15,-5", "15,5", "ESC", "DTM:EditCurve", "15,-5", "DTM:dev_CheckLine", "15,5", "",
                "DTM:Axis", "Kilometraz", "5", "15,5");

            Assert.Contains("Wybrany obiekt nie jest polilinią 3D.\nWybierz krzywą, do której dodać punkty: 15,5\nWybierz krzywą, do której dodać punkty: ESC", output.Replace("\r", ""));
            Assert.Equal(new[] { "0 | 0,-5,0 30,-5,0 | ", "0 | 0,5,0 30,5,0 | " }, Drawn());
        }

        [Fact]
        public void LayerMissingFromTheTemplateIsReportedAndTheCurveStaysTagged()
        {
            var template = Path.Combine(Here, "Templates", "Map", "DTM_Map.dwg");
            var text = File.ReadAllText(template);
            // Every template line naming DTM_Axis_Korona is removed, so the layer is gone when the
            // axis command copies layers from the template.
            File.WriteAllText(template, string.Join("\n", text.Split('\n').Where(l => !l.Contains("DTM_Axis_Korona"))));
            try
            {
                Assert.Contains("DTM_Axis_Korona not found on template", PluginHost.Start(Points, "DTM:Axis", "NU", "1-2", ""));
                Assert.Equal(new[] { "0 | 0,0,100 10,0,101 | ItemTag=RENMEVIO_Axis" }, Drawn());
            }
            finally
            {
                // Restores the template so later tests see the full layer list; the assembly-wide
                // CollectionBehavior setting keeps other tests from running while it is changed.
                File.WriteAllText(template, text);
            }
        }
    }
}
