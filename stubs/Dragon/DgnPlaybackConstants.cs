// Stand-in for the Dragon NaturallySpeaking ActiveX type library (DNSTools): a speech engine host
// program that this machine does not have.
namespace DNSTools
{
    public enum DgnPlaybackConstants
    {
        DGN_PLAYBACK_RICHEDIT_WORDDATA
    }
}
