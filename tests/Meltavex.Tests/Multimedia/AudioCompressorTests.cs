using System;
using System.IO;
using Meltavex.Common.Multimedia;
using Xunit;

namespace Meltavex.Tests.Multimedia
{
    public class AudioCompressorTests
    {
        [Fact]
        public void RecordedWaveIsCompressedToMp3ByLame()
        {
            string wavPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav.org");
            string mp3Path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            const int sampleRate = 11025;
            using (var writer = new BinaryWriter(File.Create(wavPath)))
            {
                writer.Write(new[] { 'R', 'I', 'F', 'F' });
                writer.Write(36 + sampleRate * 2);
                writer.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(sampleRate);
                writer.Write(sampleRate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(new[] { 'd', 'a', 't', 'a' });
                writer.Write(sampleRate * 2);
                for (int i = 0; i < sampleRate; i++)
                {
                    writer.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / sampleRate)));
                }
            }

            new AudioCompressor().Compress(wavPath, mp3Path);

            byte[] mp3 = File.ReadAllBytes(mp3Path);
            File.Delete(wavPath);
            File.Delete(mp3Path);
            // An MP3 starts with an ID3 tag or an MPEG frame sync; a copied WAV starts with RIFF.
            Assert.True((mp3[0] == 'I' && mp3[1] == 'D' && mp3[2] == '3') || (mp3[0] == 0xFF && (mp3[1] & 0xE0) == 0xE0));
            Assert.True(mp3.Length < sampleRate * 2);
        }
    }
}
