// Stand-in for the Dragon NaturallySpeaking ActiveX controls (AxDNSTools): a speech engine host
// program that this machine does not have.
namespace AxDNSTools
{
    public delegate void _DDgnDictEditEvents_PlaybackNoSpeechEventHandler(object sender, _DDgnDictEditEvents_PlaybackNoSpeechEvent e);

    /// <summary>
    /// A stretch of text that has no recorded speech behind it.
    /// </summary>
    public class _DDgnDictEditEvents_PlaybackNoSpeechEvent
    {
        public int start;
        public int numChars;

        public _DDgnDictEditEvents_PlaybackNoSpeechEvent(int start, int numChars)
        {
            this.start = start;
            this.numChars = numChars;
        }
    }
}
