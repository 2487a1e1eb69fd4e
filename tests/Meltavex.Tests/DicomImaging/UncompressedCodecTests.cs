/*
 * Builds a small signed 12-bit frame through ImagePixelModuleIOD and decodes it with
 * UncompressedCodec. The tests check that the decoded bytes and layout match the module, and that
 * a data set without pixel data raises a DicomDataException with the missing-attribute code.
 * MakeImage is also used by PixelDataConverterTests, so changing its values changes what those
 * tests expect.
 */
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging;
using Meltavex.Common.DicomImaging.Codecs;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.DicomImaging
{
    public class UncompressedCodecTests
    {
        /// <summary>2 x 3 signed 12-bit frame: 1, 2, 3, 4, 5, -1 (0x0FFF).</summary>
        internal static DicomFile MakeImage(bool withPixels, string photometric = "MONOCHROME2")
        {
            var file = new DicomFile();
            file.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            // The module writes its attributes straight into file.DataSet, and the codec reads the
            // layout from there.
            var pixelModule = new ImagePixelModuleIOD(file.DataSet);
            pixelModule.Rows = 2;
            pixelModule.Columns = 3;
            pixelModule.SamplesPerPixel = 1;
            pixelModule.PhotometricInterpretation = photometric;
            pixelModule.BitsAllocated = 16;
            pixelModule.BitsStored = 12;
            pixelModule.HighBit = 11;
            pixelModule.PixelRepresentation = 1;
            // When withPixels is false the pixel data is left out, so the codec's
            // missing-attribute check can be exercised.
            if (withPixels)
                file.DataSet.Add(new Element(Tags.PixelData, VR.OW, new MemoryStream(new byte[] { 1, 0, 2, 0, 3, 0, 4, 0, 5, 0, 0xFF, 0x0F })));
            return file;
        }

        [Fact]
        public void DecodesNativePixelDataWithItsLayout()
        {
            var decoded = new UncompressedCodec().Decode(MakeImage(true), new PixelDataDecoderIOD(new ElementList(), 0));

            Assert.Equal(12, decoded.Length);
            // The last sample is still 0x0FFF in the decoded buffer. The sign is recorded as
            // Signed in the layout, not applied to the bytes.
            Assert.Equal(0x0FFF, decoded.GetBuffer()[10] | decoded.GetBuffer()[11] << 8);
            Assert.Equal(2u, decoded.PixelDataInfo.Rows);
            Assert.Equal(3u, decoded.PixelDataInfo.Columns);
            Assert.Equal(12u, decoded.PixelDataInfo.BitsStored);
            Assert.True(decoded.PixelDataInfo.Signed);
        }

        [Fact]
        public void MissingPixelDataIsReportedAsMissingAttribute()
        {
            var error = Assert.Throws<DicomDataException>(
                () => new UncompressedCodec().Decode(MakeImage(false), new PixelDataDecoderIOD(new ElementList(), 0)));

            // The failure is identified by its error code, MissingRequiredAttribute, not only by
            // its exception type.
            Assert.Equal(DicomDataExceptionErrorCodes.MissingRequiredAttribute, error.ErrorCode);
        }
    }
}
