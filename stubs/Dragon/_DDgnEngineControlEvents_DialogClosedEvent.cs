// Stand-in for the Dragon NaturallySpeaking ActiveX controls (AxDNSTools): a speech engine host
// program that this machine does not have.
namespace AxDNSTools
{
    public delegate void _DDgnEngineControlEvents_DialogClosedEventHandler(object sender, _DDgnEngineControlEvents_DialogClosedEvent e);

    public class _DDgnEngineControlEvents_DialogClosedEvent
    {
    }
}
