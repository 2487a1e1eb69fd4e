using System;
namespace Meltavex.Common.Multimedia
{
    /// <summary>
    /// Defines a data structure to hold the audio, text, and playing information
    /// of a dictation.
    /// </summary>
    [Serializable]
    public class CustomReport
    {
        /// <summary>
        /// Raw audio bytes; their encoding is named by format.
        /// </summary>
        public byte[] audio;
        public string text;
        /// <summary>
        /// Timed utterances, each holding its words, for lining up text with audio.
        /// </summary>
        public NowPlaying[] playingInfo;
        public string format;
        public bool signReport = false;

        public CustomReport()
        {
        }

        public CustomReport(string format, byte[] audio, string text, NowPlaying[] playingInfo)
        {
            this.format = format;
            this.audio = audio;
            this.text = text;
            this.playingInfo = playingInfo;
        }

        public CustomReport(string format, byte[] audio, string text, string fileName)
        {
            this.format = format;
            this.audio = audio;
            this.text = text;
            // Reads the index file at once; a missing file throws FileNotFoundException from this
            // constructor.
            playingInfo = IDXConverter.ParseIDXFile(fileName);
        }
    }

    /// <summary>
    /// Defines a data structure to hold the playing information of a dictation.
    /// </summary>
    [Serializable]
    public class NowPlaying
    {
        public int ID;
        public Word[] words;
        public double startTime;
        public double endTime;

        public NowPlaying()
        {
        }

        public NowPlaying(int ID, double start, double end, Word[] words)
        {
            this.words = words;
            this.ID = ID;
            this.startTime = start;
            this.endTime = end;
        }
    }

    /// <summary>
    /// Defines a data structure to hold the playing information of an utterance within
    /// a dictation.
    /// </summary>
    [Serializable]
    public class Word
    {
        public double startTime;
        public double endTime;
        public string text;
        public int ID;
        /// <summary>
        /// Not set by the shown parsing code; defaults to empty.
        /// </summary>
        public string appendString = "";

        public Word()
        {
        }

        public Word(double start, double end, string text, int ID)
        {
            this.startTime = start;
            this.endTime = end;
            this.text = text;
            this.ID = ID;
        }
    }
}
