// Stand-in for the native image compression library (Meltavex.Libraries.Compression), which wraps
// outside JPEG and JPEG 2000 engines that no registry serves.
namespace Meltavex.Libraries.Compression
{
    /// <summary>
    /// Which JPEG 2000 engine or profile a compressor uses.
    /// </summary>
    public enum JPEG2000Version
    {
        Version1,
        Part1,
        Kakadu,
        BestQuality
    }
}
