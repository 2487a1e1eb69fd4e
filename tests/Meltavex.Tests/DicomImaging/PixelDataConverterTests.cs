/*
 * Checks how DicomPixelDataConverter and WindowLevelFilter map sample values. The tests cover
 * rendering a decoded signed 12-bit frame over its stored range, with MONOCHROME1 shown inverted,
 * window/level clipping and ramping, and export of 16-bit gray to an 8-bit native module. The
 * frames come from UncompressedCodecTests.MakeImage, decoded by the uncompressed codec; direct
 * 16-bit samples come from Gray16.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging;
using Meltavex.Common.DicomImaging.Codecs;
using Meltavex.Common.DicomImaging.Imaging;
using Meltavex.Common.DicomImaging.Imaging.Filters;
using Xunit;

namespace Meltavex.Tests.DicomImaging
{
    public class PixelDataConverterTests
    {
        private static PixelDataStream DecodeFrame(string photometric)
        {
            var file = UncompressedCodecTests.MakeImage(true, photometric);
            return new UncompressedCodec().Decode(file, new PixelDataDecoderIOD(new ElementList(), 0));
        }

        private static PixelDataStream Gray16(params ushort[] samples)
        {
            // The samples are block-copied in memory order, and the assertions below read them
            // back as low byte first.
            var stream = new PixelDataStream(1, (uint)samples.Length, PixelDataFormat.Format16bppGrayScale);
            var bytes = new byte[samples.Length * 2];
            System.Buffer.BlockCopy(samples, 0, bytes, 0, bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
            return stream;
        }

        [Fact]
        public void RendersASigned12BitFrameScaledOverItsStoredRange()
        {
            PixelDataStream pixels = DicomPixelDataConverter.PixelStreamFromUncompressedNativeDicomPixelStream(DecodeFrame("MONOCHROME2"), null);

            Assert.Equal(-1, pixels.PixelDataInfo.SmallestStoredPixelValue);
            Assert.Equal(5, pixels.PixelDataInfo.LargestStoredPixelValue);
            DicomImage bitmap = DicomPixelDataConverter.BitmapFromPixelStream(pixels);
            // The stored range is -1 to 5, six steps. Pixel (0, 0) holds 1, giving (1 + 1) * 255 /
            // 6 = 85. Pixel (2, 1) holds -1 and renders 0; pixel (1, 1) holds 5 and renders 255.
            Assert.Equal(85, bitmap.GetPixel(0, 0).R);
            Assert.Equal(0, bitmap.GetPixel(2, 1).R);
            Assert.Equal(255, bitmap.GetPixel(1, 1).R);
        }

        [Fact]
        public void Monochrome1IsShownInverted()
        {
            PixelDataStream pixels = DicomPixelDataConverter.PixelStreamFromUncompressedNativeDicomPixelStream(DecodeFrame("MONOCHROME1"), null);

            DicomImage bitmap = DicomPixelDataConverter.BitmapFromPixelStream(pixels);
            // Inverted, the smallest value, -1, renders white and the largest, 5, renders black.
            Assert.Equal(255, bitmap.GetPixel(2, 1).R);
            Assert.Equal(0, bitmap.GetPixel(1, 1).R);
        }

        [Fact]
        public void WindowLevelClipsOutsideTheWindowAndRampsInside()
        {
            var filter = new WindowLevelFilter { WindowCenter = 1000, WindowWidth = 200 };
            // The window runs from 900 to 1100. So 800 clips to 0, 1200 clips to 65535, and 1000,
            // the centre, lands about halfway.
            PixelDataStream result = filter.Apply(Gray16(800, 1000, 1200));

            byte[] buffer = result.GetBuffer();
            Assert.Equal(0, buffer[0] | buffer[1] << 8);
            Assert.InRange(buffer[2] | buffer[3] << 8, 32000, 33500);
            Assert.Equal(65535, buffer[4] | buffer[5] << 8);
        }

        [Fact]
        public void ExportsGrayAsNativeMonochrome2OfTheModuleDepth()
        {
            var iod = new ImagePixelModuleIOD(new ElementList());
            iod.Rows = 1;
            iod.Columns = 2;
            iod.SamplesPerPixel = 1;
            iod.PhotometricInterpretation = "MONOCHROME2";
            iod.BitsAllocated = 8;
            iod.BitsStored = 8;
            iod.HighBit = 7;
            iod.PixelRepresentation = 0;

            // The 16-bit extremes 0 and 65535 must map to 0 and 255 in the module's 8-bit depth.
            PixelDataStream native = DicomPixelDataConverter.PixelStreamToUncompressedNativeDicomPixelStream(iod, Gray16(0, 65535));

            Assert.Equal(new byte[] { 0, 255 }, native.ToArrayOfLength(2));
        }
    }

    internal static class PixelDataStreamExtensions
    {
        public static byte[] ToArrayOfLength(this PixelDataStream stream, int length)
        {
            var bytes = new byte[length];
            // Only the first length bytes of the buffer are copied, since those are all the
            // callers compare.
            System.Array.Copy(stream.GetBuffer(), bytes, length);
            return bytes;
        }
    }
}
