/*
 * Checks that QueryConverter.Generate reads only visible filters and turns their trimmed text into
 * starts-with patterns.
 */
using Meltavex.PACS.Common.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Xunit;

namespace Meltavex.Tests.PacsCommon
{
    public class QueryConverterTests
    {
        [Fact]
        public void Generate_TurnsVisibleTextFiltersIntoStartsWithQueries()
        {
            var filter = new FilterData();
            filter[StudyFilterType.LastName].Visible = true;
            filter[StudyFilterType.LastName].FilterValue = " Smi ";
            // A hidden filter is ignored even though it holds a value.
            filter[StudyFilterType.PatientId].FilterValue = "123";

            var query = new QueryConverter().Generate(filter);

            // " Smi " is trimmed and given a trailing "%", so it becomes "Smi%". The hidden
            // patient ID filter leaves PatientID null.
            Assert.Equal("Smi%", query.PatientLastName);
            Assert.Null(query.PatientID);
        }
    }
}
