// Stand-in for the Dragon NaturallySpeaking ActiveX type library (DNSTools): a speech engine host
// program that this machine does not have.
namespace DNSTools
{
    public enum DgnEngineOptionConstants
    {
        DGN_OPT_MASTER_USE_TRANSCRIPTION_DOMAINS,
        DGN_OPT_BACKGROUND_MODE,
        DGN_OPT_MIC_PROXIMITY
    }
}
