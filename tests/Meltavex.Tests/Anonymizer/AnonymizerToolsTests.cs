/*
 * Tests static AnonymizerTools helpers. ScrubDataset is run on an in-memory file holding PHI,
 * image and private elements. The test also checks the form of teaching-file patient ids, and
 * checks that a SHA-256 hash of a UID matches only that UID.
 */
using Meltavex.Common.DicomData;
using Meltavex.Pacs.Anonymizer;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.Anonymizer
{
    public class AnonymizerToolsTests
    {
        [Fact]
        public void ScrubDatasetRemovesPhiAndForeignPrivateTagsButKeepsImageAndOwnPrivateTags()
        {
            var file = new DicomFile();
            file.DataSet.Add(new Element(Tags.PatientsName, VR.PN, "Doe^John"));
            file.DataSet.Add(new Element(Tags.SopInstanceUid, VR.UI, "1.2.3.4"));
            file.DataSet.Add(new Element(Tags.StudyId, VR.SH, "S1"));
            file.DataSet.Add(new Element(Tags.Rows, VR.US, (ushort)2));
            // Group 0009 is odd, which makes this a private tag, and it is expected to be removed.
            file.DataSet.Add(new Element((Tags)0x00091010u, VR.LO, "vendor"));
            file.DataSet.Add(new Element((Tags)0x70531000u, VR.LO, "kept group"));
            // Same private group 0025 as the next element, but this element is expected to be
            // removed while 0x00251005 is kept. The decision is made per element, not per group.
            file.DataSet.Add(new Element((Tags)0x00251011u, VR.LO, "site"));
            file.DataSet.Add(new Element((Tags)0x00251005u, VR.SS, (short)1));

            AnonymizerTools.ScrubDataset(file);

            Assert.False(file.DataSet.Exists(Tags.PatientsName));
            Assert.False(file.DataSet.Exists(Tags.SopInstanceUid));
            Assert.False(file.DataSet.Exists(Tags.StudyId));
            Assert.False(file.DataSet.Exists((Tags)0x00091010u));
            Assert.True(file.DataSet.Exists(Tags.Rows));
            Assert.True(file.DataSet.Exists((Tags)0x70531000u));
            // Removed even though its group keeps another element.
            Assert.False(file.DataSet.Exists((Tags)0x00251011u));
            Assert.True(file.DataSet.Exists((Tags)0x00251005u));
        }

        [Fact]
        public void TeachingFileIdsAndUidHashesFollowTheirRules()
        {
            string id = AnonymizerTools.TeachingFileUniquePatientID();
            Assert.StartsWith("TF-", id);
            // "TF-" plus 8 more characters gives 11.
            Assert.Equal(11, id.Length);

            string hash = AnonymizerTools.UidStringToSha256HashString("1.2.840.1");
            // The hash compares true against the UID it came from and false against a UID
            // differing in one digit.
            Assert.True(AnonymizerTools.CompareHashUidToStringUid(hash, "1.2.840.1"));
            Assert.False(AnonymizerTools.CompareHashUidToStringUid(hash, "1.2.840.2"));
        }
    }
}
