// Stand-in for the native image compression library (Meltavex.Libraries.Compression), which wraps
// outside JPEG and JPEG 2000 engines that no registry serves.
namespace Meltavex.Libraries.Compression
{
    /// <summary>
    /// Codes images with one compression method.
    /// </summary>
    public interface IImageCompressor
    {
        RawImage Compress(RawImage image);

        /// <summary>
        /// Compresses with the given quality, 0 (smallest) to 100 (best).
        /// </summary>
        RawImage Compress(RawImage image, int quality);

        RawImage Decompress(RawImage image);

        /// <summary>
        /// Cuts a compressed JPEG 2000 code stream down to the given bit rate.
        /// </summary>
        RawImage Truncate(RawImage image, float bitRate);

        /// <summary>
        /// Reads the byte lengths of the quality layers of a JPEG 2000 code stream.
        /// </summary>
        void ReadLayers(RawImage image, uint[] layers);
    }
}
