/*
 * Draws a profile from a frame template for one fixed drawing object, with its descriptions taken
 * along that same object as axis; it asserts nothing, so the result is judged in the drawing.
 */
using DTM;
using DTM.Model;
using RENMEVIO.Model;
using RENMEVIO.Profile;
using System.Collections.Generic;
using DTM.Profile;
using Library;
using ZWLibrary;
using ZWTests;

namespace RENMEVIO.Tests
{
    class t_Profil_WałPierścieniowy : T_TestCase
    {
        public override void Evaluate()
        {
            startTransaction();

            var frameFile = @"b:\RENMEVIO\2026\Alfa\PL\Templates\Profile\DTM_Profile_Frame.dwg";
            var log = new DrawProfileLog(new Logger_Command());
            // These three values are the only profile settings changed from a new ProfileConfig.
            var parameters = new ProfileConfig();


            parameters.BaseLevel =196;
            parameters.XFactor = 0.01;
            parameters.YFactor = 0.001;


            // One profile item: a label and a list holding the same object id later used as the
            // description axis.
            var ags = new ProfileItems
                  {
                      new ProfileItem("Rzędne korony wału", new List<object> {new ZWObjectId("4F1").Id})
                  };

            var atrs = new WybraneAtrybuty();
            atrs.Set("Nazwa", "Wał przeciwpowodziowy rzeki Wisły - prawy");
            atrs.Set("Rzeka", "rz Wisła");

            var profileDrawer = new ProfileDrawerByTemplate(frameFile, log, parameters, tr)
            {
                ProfilItems = ags,
                Atrybuty = atrs
            };

            var axis = new ZWObjectId("4F1").Id;
            profileDrawer.Descriptions = new OnAxisDescriptions(axis, tr);
            profileDrawer.Draw();

            tr.Commit();
        }
    }
}
