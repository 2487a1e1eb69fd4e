// Stand-in for the Dragon NaturallySpeaking ActiveX type library (DNSTools): a speech engine host
// program that this machine does not have.
namespace DNSTools
{
    public enum DgnCompatibilityModuleConstants
    {
        DGN_COMPAT_DEFAULT,
        DGN_COMPAT_CONTACTS,
        DGN_COMPAT_EDIT,
        DGN_COMPAT_FORMATTING,
        DGN_COMPAT_VOICECOMMANDS,
        DGN_COMPAT_ONLINEAUTOTEXT,
        DGN_COMPAT_AUTOTEXTSTATS,
        DGN_COMPAT_AUTOFORMAT,
        DGN_COMPAT_FINGERPRINTING
    }
}
