/*
 * Writes DICOM files to a per-test temp path and reads them back to check the meta header, element
 * VRs, sequence items and pixel data. Large values are also checked when read as deferred streams.
 * Further tests cover the public and private VR dictionaries, the registry of SOP class UIDs, and
 * a Meltavex private tag written through its module. MakeFile builds the shared file: a secondary
 * capture with a name, a Rows value, a two-item code sequence and pixel data from the bytes it is
 * given.
 */
using System;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.DicomData
{
    public class DicomFileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own file name.
        /// Dispose deletes the file afterwards.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcm");

        public void Dispose()
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        private static DicomFile MakeFile(byte[] pixels)
        {
            var file = new DicomFile();
            file.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            file.MetaData.MediaStorageSopClassUid = WellKnownASNs.SecondaryCaptureImageStorage;
            file.MetaData.MediaStorageSopInstanceUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
            file.DataSet.Add(new Element(Tags.PatientsName, VR.PN, "Doe^John"));
            file.DataSet.Add(new Element(Tags.Rows, VR.US, (ushort)2));
            var sequence = new Element(Tags.ProcedureCodeSequence, VR.SQ);
            // The second argument is the item index, so T-1 lands in item 0 and T-2 in item 1. The
            // read-back test relies on this when it fetches T-2 from GetSequenceItem(1).
            sequence.Add(new Element(Tags.CodeValue, 0, VR.SH, "T-1"));
            sequence.Add(new Element(Tags.CodeValue, 1, VR.SH, "T-2"));
            file.DataSet.Add(sequence);
            file.DataSet.Add(new Element(Tags.PixelData, VR.OW, new MemoryStream(pixels)));
            return file;
        }

        [Fact]
        public void SavedFileReadsBackWithElementsVrsAndSequenceItems()
        {
            MakeFile(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }).SaveAs(path);

            var read = DicomFile.FromFile(path);

            Assert.Equal(WellKnownTSNs.ExplicitVrLittleEndian, read.MetaData.Tsn);
            // Same, rather than Equal, checks that the class UID read back resolves to the shared
            // well-known instance.
            Assert.Same(WellKnownASNs.SecondaryCaptureImageStorage, read.MetaData.MediaStorageSopClassUid);
            Assert.Equal("Doe^John", read.DataSet.Get(Tags.PatientsName).GetValue(0));
            Assert.Equal(VR.US, read.DataSet.Get(Tags.Rows).VR);
            Assert.Equal((ushort)2, read.DataSet.Get(Tags.Rows).GetValue(0));
            var sequence = read.DataSet.Get(Tags.ProcedureCodeSequence);
            Assert.Equal(2, sequence.SequenceItemCount);
            Assert.Equal("T-2", sequence.GetSequenceItem(1).Get(Tags.CodeValue).GetValue(0));
            var pixels = (Stream)read.DataSet.Get(Tags.PixelData).GetValue(0);
            Assert.Equal(8, pixels.Length);
            read.Dispose();
        }

        [Fact]
        public void LargeValuesReadThroughDeferredStreamsKeepTheirBytes()
        {
            // Each byte is i * 7 truncated to a byte, for example i = 37 gives 259, stored as 3. A
            // chunk returned out of place would therefore not match.
            var data = new byte[200000];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(i * 7);
            MakeFile(data).SaveAs(path);

            using (var read = new DicomFile(path, true, 0, uint.MaxValue))
            {
                var value = (Stream)read.DataSet.Get(Tags.PixelData).GetValue(0);
                // The value must come back as a DeferredStream; the byte comparison below then
                // checks that reading it gives the original data.
                Assert.IsType<DeferredStream>(value);
                var back = new byte[value.Length];
                value.Position = 0;
                int total = 0;
                // Read can return fewer bytes than asked for, so the loop continues until the
                // whole length has been read.
                while (total < back.Length)
                    total += value.Read(back, total, back.Length - total);
                Assert.Equal(data, back);
            }
        }

        [Fact]
        public void VrDictionaryLooksUpPublicTagsAndPrivateDictionaryTheNrTags()
        {
            var dictionary = new VrDictionary();
            Assert.True(dictionary.Exists((uint)Tags.PatientsName));
            Assert.Equal(VR.PN, dictionary.Vr(Tags.PatientsName));
            Assert.Equal(VR.DS, dictionary.Vr((uint)Tags.PixelSpacing));
            // Group 0025 is odd, which makes it a private group under the DICOM standard, so this
            // tag is not in the public dictionary.
            Assert.False(dictionary.Exists(0x00251023));
            Assert.Equal(VR.DS, Meltavex.Common.DicomData.Dicom.NRDictionary.Vr((uint)PrivateDictionary.Tags.NR_PIXEL_SPACING));
        }

        [Fact]
        public void PrivateSopClassIsCreatedOnceAndKnownAfterwards()
        {
            const string privateUid = "1.2.840.114051.99.1";
            // The registry is static, so this check only holds if no other test has already
            // registered the UID.
            Assert.False(WellKnownASNs.Exists(privateUid));

            var first = WellKnownASNs.GetOrCreatePrivateASN(privateUid);

            // A copy with a leading space must return the same instance, so the lookup ignores
            // that padding instead of creating a second entry.
            Assert.Same(first, WellKnownASNs.GetOrCreatePrivateASN(" " + privateUid));
            Assert.True(WellKnownASNs.Exists(privateUid));
            Assert.Equal("CT Image Storage", WellKnownASNs.Get("1.2.840.10008.5.1.4.1.1.2").ToString());
            Assert.Contains(WellKnownASNs.MRImageStorage, WellKnownASNs.AllStorageASNs);
        }

        [Fact]
        public void MeltavexPrivateTagsRoundTripThroughTheirModule()
        {
            var file = MakeFile(new byte[2]);
            // The module reads and writes through file.DataSet, so setting the flag adds the
            // private element before the file is saved.
            var module = new Meltavex.Common.DicomData.MeltavexIODs.NRSOPCommonModuleIOD(file.DataSet);
            module.MeltavexKeyImageFlag = true;
            file.SaveAs(path);

            var read = DicomFile.FromFile(path);
            // The flag is checked twice: as the raw private tag, and again through a new module
            // built over the data set that was read back.
            Assert.True(read.DataSet.Exists(0x00251005u));
            Assert.True(new Meltavex.Common.DicomData.MeltavexIODs.NRSOPCommonModuleIOD(read.DataSet).MeltavexKeyImageFlag);
            read.Dispose();
        }
    }
}
