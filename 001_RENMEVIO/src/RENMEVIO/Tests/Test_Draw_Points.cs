/*
 * Registers the Test_DTM_DrawPoints command, which runs a suite holding one test case. The case
 * reads a sample text file of points and imports it with space-separated columns. It then draws
 * each point from the ZWGEO_Pt block template in a new transaction, commits, and checks how many
 * were drawn.
 */
using System;
using System.Linq;
using DTM;
using DTM.Services;
using ZWTests;
using ZWLibrary;
using ZwSoft.ZwCAD.Runtime;
using System.IO;


using RENMEVIO.ImportPoints;
using Library;

namespace RENMEVIO.Tests
{
    public class Points_Draw_test_cmd
    {

        [CommandMethod("Test_DTM_DrawPoints", CommandFlags.Transparent)]
        public static void  Test_DTM_Draw()
        {
            new Points_Draw_tests().Evaluate();
        }
    }

    /// <summary>
    /// TestSuite DTM Points_Draw runs all internal ZWTest_s on the app.
    /// </summary>
    public class Points_Draw_tests : ZWTests.T_TestSuite
    {
        public Points_Draw_tests()
        {
            // The suite is given the test type, not an instance.
            this.Add(typeof(Points_Draw_test));
        }
    }


    public class Points_Draw_test : ZWTests.T_TestCase
    {
        public override ErrorStatus Initialize()
        {
            base.Initialize();
            return ErrorStatus.OK;
        }

        public override ErrorStatus Finalize()
        {
            return ErrorStatus.OK;
        }


        /// <summary>
        /// The drawer reports through this log, which is built on a Logger_Command.
        /// </summary>
        private DTM.UI.ImportPoints.ImportPointsLog log = new DTM.UI.ImportPoints.ImportPointsLog( new ZWLibrary.Logger_Command());

        public override void Evaluate()
        {

            //  Get Points
            DTM.Services.ImportPoint_Txt getter
                = 
                new DTM.Services.ImportPoint_Txt(Library.UserFile.ReadByLines( 
                                                            Path.Combine(Directory.GetCurrentDirectory(),"..","..","..",
                                                                                            "DTM_Tests", "SampleData","12_MAL.txt")),
                                                        new ImportPoints_reader_cfg { ColumnSeparator = " ", ColumnsOrder = "NXYZ" });
            // Import runs before Points is read. The sample path goes three levels above the
            // current directory into DTM_Tests/SampleData, so it depends on the working directory.
            getter.Import();


            // prepare drawing
            ImportPoints_draw_cfg pointDrawCfg = new ImportPoints_draw_cfg();
            pointDrawCfg.Point_Template = "ZWGEO_Pt";
            pointDrawCfg.H_FromAttribute = true;
            pointDrawCfg.Number_Attribute = "Numer";
            pointDrawCfg.H_Attribute = "H";
            pointDrawCfg.TemplatesPath = RENMEVIO_Application.TemplatesPath + @"Points\";

            // Drawing needs the open transaction, which is committed before the assertion.
            this.startTransaction();

            // Draws.
            var drw = new PointsDrawer(pointDrawCfg, tr, log);


            drw.Draw(getter.Points);

            tr.Commit();

            //assert

            ZWAssert.Equals(drw.Drawn.Count, 623);
        }


    }




}
