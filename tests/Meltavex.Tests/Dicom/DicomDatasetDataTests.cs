/*
 * A data set with only the patient ID set must give exactly one row from GetData(false). The row
 * carries the numeric tag, its dictionary name, the VR LO and the value.
 */
using Meltavex.Libraries.Dicom;
using Xunit;

namespace Meltavex.Tests.Dicom
{
    using DicomData = global::Meltavex.Libraries.Dicom.DicomData;

    public class DicomDatasetDataTests
    {
        [Fact]
        public void GetDataListsEachElementWithItsNameVrAndValue()
        {
            var dataset = new DicomDataset(new Meltavex.Common.DicomData.ElementList());
            dataset.SetString(DicomDataset.Tag.PATIENT_ID, "12345");

            DicomData data = dataset.GetData(false);

            DicomData.ElementsRow row = Assert.Single(data.Elements);
            // Group 0x0010 and element 0x0020 packed into one 32-bit number, group in the high
            // half.
            Assert.Equal(0x00100020u, row.Tag);
            Assert.Equal("PATIENT_ID", row.Name);
            Assert.Equal("LO", row.Type);
            Assert.Equal("12345", row.Value);
        }
    }
}
