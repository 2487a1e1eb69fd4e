// Stand-in for the Dragon NaturallySpeaking ActiveX controls (AxDNSTools): a speech engine host
// program that this machine does not have.
using System.Collections;

namespace AxDNSTools
{
    public delegate void _DDgnDictEditEvents_PlaybackNowPlayingEventHandler(object sender, _DDgnDictEditEvents_PlaybackNowPlayingEvent e);

    /// <summary>
    /// The words being played, as DNSTools.IDgnNowPlayingInfo items.
    /// </summary>
    public class _DDgnDictEditEvents_PlaybackNowPlayingEvent
    {
        public IEnumerable playInfos;
    }
}
