// Stand-in for the Windows audio mixer wrapper (winmm mixer API): a sound device, not present here.
namespace Meltavex.Common.Multimedia.WindowsMixer
{
    /// <summary>Which side of the mixer to open.</summary>
    public enum MixerType
    {
        Recording,
        Playback
    }
}
