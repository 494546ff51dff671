using System.IO;
using DTM.UI;
using Xunit;

namespace RENMEVIO.Tests
{
    public class LanguagePackTests
    {
        [Fact]
        public void TextsComeFromTheLanguagePackBesideThePlugIn()
        {
            DTM_Texts.Initialize(Path.Combine(Path.GetDirectoryName(typeof(DTM_Texts).Assembly.Location), "DTM_LP.dll"));

            Assert.Equal("Numer", DTM_Texts.Get("IDS_Number_label"));
            Assert.Equal("Wybierz oś: ", DTM_Texts.Get("IDS_Select_Axis_prompt"));
            Assert.Equal("IDS_Unknown", DTM_Texts.Get("IDS_Unknown"));
        }
    }
}
