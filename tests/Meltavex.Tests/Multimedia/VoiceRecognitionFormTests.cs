/*
 * Calls VoiceRecognitionForm's private CreateAudioFile by reflection for an AUTOTEXT dictation,
 * with paths for the report, index, wave and mp3 files. It checks that the report is an XML
 * CustomReport holding the text, the sign flag, and audio bytes equal to the mp3 file written
 * beside it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Meltavex.Common.Multimedia;
using Xunit;

namespace Meltavex.Tests.Multimedia
{
    public class VoiceRecognitionFormTests
    {
        [Fact]
        public void AutoTextDictationIsSavedAsAReportHoldingItsTextAndMp3Audio()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string reportPath = Path.Combine(folder, "1.nrd");
            string mp3Path = Path.Combine(folder, "1.mp3");
            using (var form = new VoiceRecognitionForm())
            {
                typeof(VoiceRecognitionForm).GetMethod("CreateAudioFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[]
                {
                    new AudioSavingEventArgs("AUTOTEXT"), reportPath, Path.Combine(folder, "1.idx"), Path.Combine(folder, "1.wav"), mp3Path, "No acute findings.", true
                });
            }

            CustomReport report;
            using (var stream = File.OpenRead(reportPath))
            {
                report = (CustomReport)new XmlSerializer(typeof(CustomReport)).Deserialize(stream);
            }
            byte[] mp3 = File.ReadAllBytes(mp3Path);
            // The folder is deleted before the assertions, so a failed assertion still leaves no
            // files behind.
            Directory.Delete(folder, true);
            Assert.Equal("No acute findings.", report.text);
            Assert.True(report.signReport);
            // The report embeds the compressed file's bytes, not the wave's.
            Assert.Equal(mp3, report.audio);
            // lame wrote the audio: an ID3 tag or an MPEG frame sync, not the RIFF header of the WAV.
            Assert.True((mp3[0] == 'I' && mp3[1] == 'D' && mp3[2] == '3') || (mp3[0] == 0xFF && (mp3[1] & 0xE0) == 0xE0));
        }
    }
}
