/*
 * Starts the host with no drawing, types plug-in commands, and checks the printed text or the
 * state of layer 0. The gated-command test swaps the shared static DTM_cmd_base.License for null
 * and puts it back in a finally block, so a failed assertion still leaves the licence in place.
 */
using RENMEVIO.Commands;
using Xunit;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Tests
{
    // J0-J2, J30 and the licence gate: the plug-in loaded as the host loads it, commands typed at the command line.
    public class StartTests
    {
        private static bool LayerZeroIsOff()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                return ((LayerTableRecord)tr.GetObject(layers["0"], OpenMode.ForRead)).IsOff;
            }
        }

        [Fact]
        public void LoadingPrintsTheEditionAndAboutRepeatsIt()
        {
            var output = PluginHost.Start(null, "DTM:About");

            // The output is cut at the About echo, so the text printed at load time cannot satisfy
            // these checks.
            var about = output.Substring(output.IndexOf("Command: DTM:About"));
            Assert.Contains("ProfileSet dla GALVOTRO 2026", about);
            Assert.Contains("Copyright © 2000 — 2026 by Przykładowa Firma Programistyczna", about);
        }

        [Fact]
        public void CheckLicensePrintsTheLicenceText() =>
            Assert.Contains("Licencja jest aktywna, wersja specjajna dla GALVOTRO.", PluginHost.Start(null, "DTM:dev_checkLicense"));

        [Fact]
        public void MenuLoadsTheCuixThroughMenuload()
        {
            var output = PluginHost.Start(null, "DTM:Menu");

            Assert.Contains("Menu RENMEVIO loaded", output);
            Assert.Contains("DTM:ImportPoints", output);
        }

        [Fact]
        public void GatedCommandRunsWithTheEditionsLicenceAndRefusesWithoutOne()
        {
            PluginHost.Start(null, "DTM:Visibility", "0");
            // With the licence set, "0" answers the command's layer prompt and turns layer 0 off.
            Assert.True(LayerZeroIsOff());

            var licence = DTM_cmd_base.License;
            DTM_cmd_base.License = null;
            try
            {
                var output = PluginHost.Start(null, "DTM:Visibility", "0");

                Assert.Contains("Brak licencji RENMEVIO", output);
                // The missing prompt text shows that the command stopped before asking for a
                // layer, and layer 0 stays on in this run.
                Assert.DoesNotContain("Podaj nazwę warstwy", output);
                Assert.False(LayerZeroIsOff());
            }
            finally
            {
                DTM_cmd_base.License = licence;
            }
        }
    }
}
