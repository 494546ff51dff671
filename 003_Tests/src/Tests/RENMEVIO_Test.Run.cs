/*
 * Loads the test add-on in ZwCAD: Initialize registers the add-on identity, prints the about text,
 * installs the test license and handlers for a missing license and a missing language pack, and
 * only then initializes the main module, so those are in place when it starts. Terminate does
 * nothing.
 */
using System;
using RENMEVIO;

namespace RENMEVIO_Tests
{
    using ZwSoft.ZwCAD.DatabaseServices;
    using ZwSoft.ZwCAD.Runtime;
    using ZwSoft.ZwCAD.Geometry;
    using ZwSoft.ZwCAD.EditorInput;
    using DTM.UI;
    using ZWLibrary;

    public class RENMEVIO_Tests_Module : ZwSoft.ZwCAD.Runtime.IExtensionApplication
    {

        #region IExtensionApplication Members

        public void Initialize()
        {

            //specyficzne dla galvotro
            RENMEVIO_Application.SetApplication(new ProfileSet_dla_GALVOTRO());
            RENMEVIO.Commands.About_cmd.Run();

            RENMEVIO.Commands.DTM_cmd_base.License = new RENMEVIO_Test_License();
            RENMEVIO.Commands.DTM_cmd_base.NoLicenseFoud += LicenseInactive;
            DTM_Texts.LanguagePackNotFound += LanguagePackNotFound;
            new RENMEVIO.RENMEVIO_Module().Initialize();
            ZWPrinter.NewLine();
            ZWPrinter.Print($"ProfileSet_dla_GALVOTRO Loaded");
        }

        private void LanguagePackNotFound(object sender, string e)
        {
            ZWPrinter.NewLine();
            ZWPrinter.Print($"Language pack not found ");
            ZWPrinter.Print(e);
        }

        private void LicenseInactive()
        {
            ZWPrinter.NewLine();
            ZWPrinter.Print($"Brak licencji RENMEVIO");
            // Throws after printing, so the code that raised NoLicenseFoud does not continue
            // normally.
            throw new Exception("Brak licencji RENMEVIO");
        }

        public void Terminate()
        {
        }

        #endregion
    }
}
