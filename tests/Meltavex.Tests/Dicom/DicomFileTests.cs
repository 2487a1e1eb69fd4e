/*
 * Writes two-pixel, one-row colour images with the Common DicomFile writer and reopens them with
 * the Libraries DicomFile reader. The checks cover conversion from YBR_FULL_422 to RGB,
 * plane-ordered RGB turned into interleaved pixels, and the reported photometric interpretation
 * and planar configuration. Each test instance writes to its own temporary path and deletes it in
 * Dispose.
 */
using System;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Dicom;
using Meltavex.Libraries.Dicom;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.Dicom
{
    public class DicomFileTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance; xUnit creates an instance for each test, so no two tests share
        /// the file.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcm");

        public void Dispose()
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        // Writes a two-pixel, one-row 8-bit colour image with the 021 writer.
        private void WriteColorFile(string photometric, int planarConfiguration, byte[] pixels)
        {
            var file = new Meltavex.Common.DicomData.DicomFile();
            file.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            file.MetaData.MediaStorageSopClassUid = WellKnownASNs.SecondaryCaptureImageStorage;
            file.MetaData.MediaStorageSopInstanceUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
            file.DataSet.Add(new Element(Tags.SopClassUid, VR.UI, "1.2.840.10008.5.1.4.1.1.7"));
            file.DataSet.Add(new Element(Tags.PatientsName, VR.PN, "Doe^John"));
            file.DataSet.Add(new Element(Tags.SamplesPerPixel, VR.US, (ushort)3));
            file.DataSet.Add(new Element(Tags.PhotometricInterpretation, VR.CS, photometric));
            file.DataSet.Add(new Element(Tags.PlanarConfiguration, VR.US, (ushort)planarConfiguration));
            file.DataSet.Add(new Element(Tags.Rows, VR.US, (ushort)1));
            file.DataSet.Add(new Element(Tags.Columns, VR.US, (ushort)2));
            file.DataSet.Add(new Element(Tags.BitsAllocated, VR.US, (ushort)8));
            file.DataSet.Add(new Element(Tags.BitsStored, VR.US, (ushort)8));
            file.DataSet.Add(new Element(Tags.HighBit, VR.US, (ushort)7));
            file.DataSet.Add(new Element(Tags.PixelRepresentation, VR.US, (ushort)0));
            file.DataSet.Add(new Element(Tags.PixelData, VR.OB, new MemoryStream(pixels)));
            file.SaveAs(path);
            // Disposed once saved; the reader opens the file by path afterwards.
            file.Dispose();
        }

        private static byte[] FirstFrame(Meltavex.Libraries.Dicom.DicomFile file)
        {
            // Takes frame 0 and copies its first six bytes, two pixels of three samples each, so
            // the comparison does not depend on the buffer's full length.
            byte[] frame = file.GetPixelDataBuffer(0, true);
            byte[] pixels = new byte[6];
            Array.Copy(frame, pixels, 6);
            return pixels;
        }

        [Fact]
        public void OpeningAYbrFull422FileGivesRgbPixels()
        {
            // Y Cb Cr a pixel with neutral chroma, so both pixels come out grey at their luminance.
            WriteColorFile("YBR_FULL_422", 0, new byte[] { 100, 128, 128, 200, 128, 128 });

            using (var file = new Meltavex.Libraries.Dicom.DicomFile(path, RequiredTags.None))
            {
                string name = null, photometric = null;
                file.GetString(DicomDataset.Tag.PATIENT_NAME, ref name);
                file.GetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, ref photometric);
                Assert.Equal("Doe^John", name);
                Assert.Equal("RGB", photometric);
                // With chroma at 128, R = G = B = Y, so luminance 100 and 200 become (100,100,100)
                // and (200,200,200).
                Assert.Equal(new byte[] { 100, 100, 100, 200, 200, 200 }, FirstFrame(file));
            }
        }

        [Fact]
        public void OpeningAnRgbFileStoredByPlaneInterleavesThePixels()
        {
            // Planar configuration 1 stores every red, then every green, then every blue: R = 1,2,
            // G = 3,4, B = 5,6.
            WriteColorFile("RGB", 1, new byte[] { 1, 2, 3, 4, 5, 6 });

            using (var file = new Meltavex.Libraries.Dicom.DicomFile(path, RequiredTags.None))
            {
                int planar = -1;
                file.GetInteger(DicomDataset.Tag.PLANAR_CONFIGURATION, ref planar);
                // After interleaving, the reader reports planar configuration 0.
                Assert.Equal(0, planar);
                // Interleaved per pixel, pixel one is (1,3,5) and pixel two is (2,4,6).
                Assert.Equal(new byte[] { 1, 3, 5, 2, 4, 6 }, FirstFrame(file));
            }
        }
    }
}
