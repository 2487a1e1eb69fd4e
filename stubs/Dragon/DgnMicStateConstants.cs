// Stand-in for the Dragon NaturallySpeaking ActiveX type library (DNSTools): a speech engine host
// program that this machine does not have.
namespace DNSTools
{
    public enum DgnMicStateConstants
    {
        DGN_MIC_STATE_OFF,
        DGN_MIC_STATE_ON,
        DGN_MIC_STATE_SLEEPING,
        DGN_MIC_STATE_DISABLED
    }
}
