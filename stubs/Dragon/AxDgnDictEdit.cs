// Stand-in for the Dragon NaturallySpeaking ActiveX controls (AxDNSTools): a speech engine host
// program that this machine does not have.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DNSTools;

namespace AxDNSTools
{
    /// <summary>
    /// The dictation control bound to a text box. Without a recogniser no speech is ever recorded:
    /// playback reports the whole range as having no speech, and a snapshot writes an index with no
    /// utterances and a WAV file that holds no samples.
    /// </summary>
    public class AxDgnDictEdit : Control, ISupportInitialize
    {
        private int _hWnd;

        public event EventHandler PlaybackBeginning;
        public event EventHandler PlaybackStopped;
        public event _DDgnDictEditEvents_PlaybackNowPlayingEventHandler PlaybackNowPlaying;
        public event _DDgnDictEditEvents_PlaybackNoSpeechEventHandler PlaybackNoSpeech;

        public AxHost.State OcxState { get; set; }

        public int hWndActivate { get; set; }

        public bool ShowResultsBox { get; set; }

        public bool CtlEnabled { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Register(int hWnd, DgnRegisterConstants flags)
        {
            _hWnd = hWnd;
        }

        public void UnRegister()
        {
            _hWnd = 0;
        }

        public void SessionLoad(string fileName, int flags)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }
        }

        public void PlaybackEx(int start, int end, int flags)
        {
            PlaybackBeginning?.Invoke(this, EventArgs.Empty);
            if (end >= start)
            {
                PlaybackNoSpeech?.Invoke(this, new _DDgnDictEditEvents_PlaybackNoSpeechEvent(start, end - start + 1));
            }
            PlaybackStopped?.Invoke(this, EventArgs.Empty);
        }

        public void PlaybackStop()
        {
        }

        public void PlaybackSkipAhead()
        {
        }

        public void PlaybackSkipBack()
        {
        }

        /// <summary>
        /// Writes the index file (recognised utterances: none) and the recorded audio: a 16-bit mono
        /// PCM WAV at 11025 Hz with no samples.
        /// </summary>
        public void SnapshotSave(string idxPath, string wavPath)
        {
            File.WriteAllText(idxPath, "<BODY><RECOGNITION /></BODY>");
            using (BinaryWriter writer = new BinaryWriter(File.Create(wavPath)))
            {
                const int sampleRate = 11025;
                writer.Write(new[] { 'R', 'I', 'F', 'F' });
                writer.Write(36);
                writer.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(sampleRate);
                writer.Write(sampleRate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(new[] { 'd', 'a', 't', 'a' });
                writer.Write(0);
            }
        }
    }
}
