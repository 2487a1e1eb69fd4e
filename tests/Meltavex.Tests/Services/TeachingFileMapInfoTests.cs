/*
 * Round-trips an in-progress teaching-file selection through settings XML.
 * GenerateInProgressSettingXmlFromInfo writes the study, the images chosen in each series and the
 * patient names, and the instance reader and the static reader are expected to return them
 * unchanged.
 */
using System.Collections.Generic;
using Meltavex.Pacs.Anonymizer;
using Xunit;

namespace Meltavex.Tests.Services
{
    public class TeachingFileMapInfoTests
    {
        [Fact]
        public void InProgressSettingsKeepTheChosenImagesAndPatientNames()
        {
            var images = new Dictionary<string, List<string>> { { "1.2.3.1", new List<string> { "1.2.3.1.1", "1.2.3.1.2" } } };
            var names = new Dictionary<string, string> { { "FirstName", "Ann" }, { "LastName", "Doe" } };
            var info = new TeachingFileMapInfo { OptionalSettings = TeachingFileMapInfo.GenerateInProgressSettingXmlFromInfo("1.2.3", images, names) };

            Assert.Equal(new[] { "1.2.3.1.1", "1.2.3.1.2" }, info.GetInProgressImageDictonary()["1.2.3.1"]);
            Assert.Equal("Doe", TeachingFileMapInfo.GetInProgressPatientInfoFromSettingsXml(info.OptionalSettings)["LastName"]);
            // No saved images means the whole study is taken.
            Assert.Null(new TeachingFileMapInfo().GetInProgressImageDictonary());
        }
    }
}
