// Stand-in for the Windows audio mixer wrapper (winmm mixer API): a sound device, not present here.
namespace Meltavex.Common.Multimedia.WindowsMixer
{
    /// <summary>The kind of source a mixer line carries (winmm MIXERLINE_COMPONENTTYPE_SRC_*).</summary>
    public enum MIXERLINE_COMPONENTTYPE
    {
        SRC_UNDEFINED = 0x1000,
        SRC_MICROPHONE = 0x1003
    }
}
