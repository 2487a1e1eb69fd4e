// Stand-in for the native image compression library (Meltavex.Libraries.Compression), which wraps
// outside JPEG and JPEG 2000 engines that no registry serves.
namespace Meltavex.Libraries.Compression
{
    /// <summary>
    /// An image buffer, compressed or not, with the geometry needed to code it.
    /// </summary>
    public class RawImage
    {
        public byte[] Buffer { get; set; }

        public ImageCompressionMethod CompressionMethod { get; set; }

        public uint Width { get; set; }

        public uint Height { get; set; }

        /// <summary>
        /// Bits per pixel, all samples together.
        /// </summary>
        public uint PixelDepth { get; set; }

        public uint ColorComponents { get; set; }

        public bool SignedSamples { get; set; }

        public uint BytesPerPixel
        {
            get { return (PixelDepth + 7) / 8; }
        }
    }
}
