// Stand-in for the native image compression library (Meltavex.Libraries.Compression), which wraps
// outside JPEG and JPEG 2000 engines that no registry serves.
using System;

namespace Meltavex.Libraries.Compression
{
    /// <summary>
    /// Hands out the compressor for a compression method. Only baseline JPEG has an engine here
    /// (GDI+); JPEG lossless and JPEG 2000 have none and are refused.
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
                default:
                    throw new NotSupportedException(string.Format("No {0} compression engine is available.", method));
            }
        }
    }
}
