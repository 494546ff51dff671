/*
 * Runs the plug-in through PluginHost on the points drawing with a scripted list of inputs, then
 * checks the result in one of three ways: TipAt cuts one tooltip out of the printed output,
 * Drawing turns the model space into text lines, and PointsRepo is queried directly. Drawing's
 * indexes assume the six point blocks come first, in point order, followed by entities in the
 * order the script creates them. Each script that starts with Axis has the axis polyline 0,0 10,0
 * 20,0 as the seventh entity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RENMEVIO.Model;
using Xunit;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Tests
{
    // J7, J27 and the reactors R1-R5: host commands typed on tests/data/points.dwg (points 1..6), the drawing read afterwards.
    public class ReactorsTests
    {
        /// <summary>
        /// Goes four directories up from the plug-in's folder and then into data/points.dwg.
        /// </summary>
        private static readonly string Points = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(PluginHost.PluginPath), "../../../../data/points.dwg"));

        /// <summary>
        /// The trailing empty string ends the vertex input, which creates the three-vertex axis
        /// polyline.
        /// </summary>
        private static readonly string[] Axis = { "DTM:Axis", "0,0", "10,0", "20,0", "" };

        // What the host printed after the cursor moved to the point typed at Command: (the tooltip), up to the next prompt.
        private static string TipAt(string output, string point)
        {
            // The offset of 10 covers "Command: " (9 characters) plus the newline. For "0,0", the
            // start is the match index plus 13.
            var start = output.IndexOf("Command: " + point + "\n", StringComparison.Ordinal) + point.Length + 10;
            return output.Substring(start, output.IndexOf("Command:", start, StringComparison.Ordinal) - start);
        }

        // Each model-space entity as a text: a point block's attributes and xdata, a polyline's vertices.
        private static List<string> Drawing()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var space = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                // A block becomes its attribute Tag=Text pairs followed by its ProfileSet xdata
                // values, with the first two xdata values dropped. Any other entity is cast to
                // Polyline3d and becomes its vertices as X,Y with no Z. A block may read like
                // "NUMER=2 H=101.0 Nr=2 H=101.0".
                return space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).Select(o =>
                    o is BlockReference br
                        ? string.Join(" ", br.AttributeCollection.Cast<ObjectId>().Select(a => (AttributeReference)tr.GetObject(a, OpenMode.ForRead))
                            .Select(a => a.Tag + "=" + a.TextString).Concat(br.GetXDataForApplication("ProfileSet").Cast<TypedValue>().Skip(2).Select(v => v.Value.ToString())))
                        : string.Join(" ", ((Polyline3d)o).Cast<ObjectId>().Select(v => ((PolylineVertex3d)tr.GetObject(v, OpenMode.ForRead)).Position)
                            .Select(p => p.X + "," + p.Y))).ToList();
            }
        }

        [Fact]
        public void TooltipListsPointsAxesEdgesAndDescriptionsAndListSwitchesItOffAndOn()
        {
            var output = PluginHost.Start(Points, Axis.Concat(new[] { "DTM:Edge", "10,0", "10,10", "", "PR",
                "DTM:Description", "20,-10", "25,-5", "Opis testowy", "",
                "0,0", "5,0", "10,5", "25,-5", "DTM:List", "30,0", "DTM:List", "30,0.1" }).ToArray());

            Assert.Equal("Punkt: X= 0.00 Y=0.00 H=100.00 Nr=1\nOś: Kilometraż bazowy: 0.00\n", TipAt(output, "0,0"));
            Assert.Equal("Oś: Kilometraż bazowy: 0.00\n", TipAt(output, "5,0"));
            Assert.Equal("Przedwale\n", TipAt(output, "10,5"));
            Assert.Equal(": Opis testowy\n", TipAt(output, "25,-5"));
            // After the first DTM:List the tooltip is empty, and after the second it shows point 4
            // again.
            Assert.Equal("", TipAt(output, "30,0"));
            Assert.Equal("Punkt: X= 30.00 Y=0.00 H=103.00 Nr=4\n", TipAt(output, "30,0.1"));
        }

        [Fact]
        public void MovedPointDragsTheCurveVertexOnItExceptWhileTrackingIsOff()
        {
            PluginHost.Start(Points, Axis.Concat(new[] { "DTM:Edge", "10,0", "10,10", "", "PR",
                "MOVE", "10,0", "", "10,0", "12,3",
                "BLOCKMOVE_TRACK_OFF", "MOVE", "20,0", "", "20,0", "22,3",
                "BLOCKMOVE_TRACK_ON", "MOVE", "0,0", "", "0,0", "1,-1" }).ToArray());

            // Skip(6) drops the point blocks, which leaves the axis and then the edge. The shared
            // vertex at 10,0 moves to 12,3 in both curves. The move with tracking off leaves 20,0
            // in place, and the move with tracking back on drags 0,0 to 1,-1.
            var curves = Drawing().Skip(6).ToList();
            Assert.Equal(new[] { "1,-1 12,3 20,0", "12,3 10,10" }, curves);
        }

        [Fact]
        public void PastedPointsAreNumberedStarAndTheirPastingDragsNoCurve()
        {
            var output = PluginHost.Start(Points, Axis.Concat(new[] { "COPYCLIP", "10,0", "", "PASTECLIP", "50,50", "LIST" }).ToArray());

            var drawing = Drawing();
            Assert.Equal("0,0 10,0 20,0", drawing[6]);
            Assert.Equal("NUMER=2 H=101.0 Nr=2 H=101.0", drawing[1]);
            // The pasted copy is the eighth entity, numbered "*" in both its attribute and its
            // xdata. Its xdata height reads "101", not "101.0".
            Assert.Equal("NUMER=* H=101.0 Nr=* H=101", drawing[7]);
            // already so when the paste has ended, before the next command
            Assert.Contains("xdata 1000: Nr=*", output);
        }

        [Fact]
        public void AttributeEditsAndElevationMovesReachThePointsXdataAndThePointsList()
        {
            // Point 4 is renumbered 7 with H=110.5 and then shifted by 1,1. Point 3 is raised by
            // 2.5 in Z. Point 2 is renumbered 8.
            PluginHost.Start(Points, "ATTEDIT", "30,0", "NUMER", "7", "H", "110.5", "", "MOVE", "30,0", "", "0,0", "1,1",
                "MOVE", "20,0", "", "0,0,0", "0,0,2.5", "ATTEDIT", "10,0", "NUMER", "8", "");

            var drawing = Drawing();
            Assert.Equal("NUMER=7 H=110.5 Nr=7 H=110.5", drawing[3]);
            // The attribute H stays 102.0, while the xdata H follows the Z move: 102.0 + 2.5 =
            // 104.5.
            Assert.Equal("NUMER=3 H=102.0 Nr=3 H=104.5", drawing[2]);
            Assert.Equal("NUMER=8 H=101.0 Nr=8 H=101", drawing[1]);
            var repo = new PointsRepo();
            Assert.Equal((31.0, 1.0, 110.5), (repo.Get("7").Value.X, repo.Get("7").Value.Y, repo.Get("7").Value.H));
            Assert.Equal(104.5, repo.Get("3").Value.H);
            Assert.Null(repo.Get("4"));
        }

        [Fact]
        public void OpeningAnotherDrawingRebuildsThePointsListFromIt()
        {
            var other = Path.Combine(Path.GetTempPath(), "renmevio-reactors-B.dwg");
            // Every "Nr=" becomes "Nr=B", so point 5 is stored under the number "B5".
            File.WriteAllText(other, File.ReadAllText(Points).Replace("Nr=", "Nr=B"));

            PluginHost.Start(Points, "OPEN", other);

            var repo = new PointsRepo();
            var point = repo.Get("B5").Value;
            Assert.Equal((10.0, 10.0, 104.5), (point.X, point.Y, point.H));
            Assert.Null(repo.Get("5"));
        }
    }
}
