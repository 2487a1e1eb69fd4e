// Stand-in for the native image compression library (Meltavex.Libraries.Compression), which wraps
// outside JPEG and JPEG 2000 engines that no registry serves.
using System;

namespace Meltavex.Libraries.Compression
{
    /// <summary>
    /// Hands out the compressor for a compression method: baseline JPEG through GDI+, JPEG 2000
    /// through OpenJPEG (any version asked for); JPEG lossless has no engine here and is refused.
    /// </summary>
    public static class ImageCompressorFactory
    {
        public static IImageCompressor CreateCompressor(ImageCompressionMethod method, JPEG2000Version version)
        {
            switch (method)
            {
                case ImageCompressionMethod.Lossy:
                case ImageCompressionMethod.JPEG:
                    return new JpegBaselineCompressor();
                case ImageCompressionMethod.JPEG2000:
                case ImageCompressionMethod.Jpeg2000:
                    return new Jpeg2000Compressor();
                default:
                    throw new NotSupportedException(string.Format("No {0} compression engine is available.", method));
            }
        }
    }
}
