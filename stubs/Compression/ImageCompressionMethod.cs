// Stand-in for the native image compression library (Meltavex.Libraries.Compression), which wraps
// outside JPEG and JPEG 2000 engines that no registry serves.
namespace Meltavex.Libraries.Compression
{
    /// <summary>
    /// How the buffer of a <see cref="RawImage"/> is encoded.
    /// </summary>
    public enum ImageCompressionMethod
    {
        Uncompressed,
        Lossy,
        JPEG,
        JpegLossless,
        JPEG2000,
        Jpeg2000
    }
}
