// Stand-in for the Dragon NaturallySpeaking ActiveX type library (DNSTools): a speech engine host
// program that this machine does not have.
namespace DNSTools
{
    /// <summary>
    /// One played word: where it stands in the text and how long it plays, in milliseconds.
    /// </summary>
    public interface IDgnNowPlayingInfo
    {
        int Start { get; }
        int NumChars { get; }
        int Duration { get; }
    }
}
