// Stand-in for the Dragon NaturallySpeaking ActiveX controls (AxDNSTools): a speech engine host
// program that this machine does not have.
namespace AxDNSTools
{
    public delegate void _DDgnMicBtnEvents_MicStateEventHandler(object sender, _DDgnMicBtnEvents_MicStateEvent e);

    public class _DDgnMicBtnEvents_MicStateEvent
    {
    }
}
