// Stand-in for the Windows audio mixer wrapper (winmm mixer API): a sound device, not present here.
namespace Meltavex.Common.Multimedia.WindowsMixer
{
    /// <summary>The channel of a stereo line that Volume reads.</summary>
    public enum Channel
    {
        Uniform,
        Left,
        Right
    }
}
