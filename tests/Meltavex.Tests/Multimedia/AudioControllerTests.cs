/*
 * Exercises AudioController on the machine's audio device: record, save, reopen and play back.
 * With compression on, Save writes the uncompressed wave at the path plus ".org" and a
 * lame-compressed file at the path itself. Playing a saved recording runs to its end, and Seek(0)
 * moves back to the start. Position and Length are in milliseconds.
 */
using System;
using System.IO;
using System.Threading;
using Meltavex.Common.Multimedia;
using Xunit;

namespace Meltavex.Tests.Multimedia
{
    public class AudioControllerTests
    {
        [Fact]
        public void RecordingIsStoppedAndSavedAsAWaveThatLameCompresses()
        {
            // The target ends in .mp3; the uncompressed wave is read back from path + ".org".
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mp3");
            var audio = new AudioController();
            audio.Record();
            // Waits for the recorded position, not for the clock: a busy machine may sleep longer or
            // shorter than asked.
            Assert.True(SpinWait.SpinUntil(() => audio.Position >= 300, TimeSpan.FromSeconds(30)));
            Assert.Equal(AudioModes.Recording, audio.Mode);
            audio.Save(path);
            // Length is read before Close. The wave check below needs it: 8-bit mono at 11025 Hz
            // gives 11025 bytes a second, so 300 ms gives 300 * 11025 / 1000 = 3307 data bytes.
            int length = audio.Length;
            audio.Close();

            byte[] wave = File.ReadAllBytes(path + ".org");
            byte[] mp3 = File.ReadAllBytes(path);
            File.Delete(path + ".org");
            File.Delete(path);
            Assert.True(length >= 300);
            // 8-bit mono at 11025 samples per second, as long as the recording.
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wave, 0, 4));
            // In the canonical WAV header, offset 24 holds the sample rate and offset 40 holds the
            // data chunk size.
            Assert.Equal(11025, BitConverter.ToInt32(wave, 24));
            Assert.Equal(length * 11025 / 1000, BitConverter.ToInt32(wave, 40));
            // A compressed file starts with an ID3 tag or an MPEG frame sync, not "RIFF".
            Assert.True((mp3[0] == 'I' && mp3[1] == 'D' && mp3[2] == '3') || (mp3[0] == 0xFF && (mp3[1] & 0xE0) == 0xE0));
        }

        [Fact]
        public void PlaybackOfASavedRecordingSeeksBackToTheStart()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            // With compression off, the file at path is the one reopened below for playback.
            var recording = new AudioController { SupportsCompression = false };
            recording.Record();
            Assert.True(SpinWait.SpinUntil(() => recording.Position >= 200, TimeSpan.FromSeconds(30)));
            recording.Save(path);
            recording.Close();

            var playback = new AudioController(path);
            try
            {
                Assert.True(playback.Length >= 200);
                playback.Play();
                Assert.True(SpinWait.SpinUntil(() => playback.Mode == AudioModes.Stopped, TimeSpan.FromSeconds(30)));
                // Once playback stops by itself, Position equals Length.
                Assert.Equal(playback.Length, playback.Position);
                playback.Seek(0);
                Assert.Equal(0, playback.Position);
            }
            finally
            {
                // Closes the player before deleting, so the file is no longer held open.
                playback.Close();
                File.Delete(path);
            }
        }
    }
}
