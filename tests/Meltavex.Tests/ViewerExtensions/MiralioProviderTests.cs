/*
 * Plays the cardio proxy with a loopback TCP listener and points MiralioProvider at it through two
 * user settings. Initialize connects and announces itself as a viewer client. The test replies
 * with a client status message and then calls Launch. It reads back the XML Message that Launch
 * sends and parses it to check the patient header, the gender mapping, the OpenStudyMsg body, the
 * accession and the study match. The finally block tears the provider down and removes both
 * settings, so later tests do not see the temporary port.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using DalvoNor;
using Meltavex.Common.Configuration;
using Meltavex.Libraries.Viewer.Extensions.Cardio;
using Xunit;

namespace Meltavex.Tests.ViewerExtensions
{
    /// <summary>
    /// The cardio workstation's proxy is played by a listener on a free local port that reads what
    /// arrives with 010's own message classes; the provider finds it through its settings.
    /// </summary>
    public class MiralioProviderTests
    {
        /// <summary>
        /// Appends each chunk, up to 8192 bytes, as UTF-8 text until the accumulated text contains
        /// end. A read that returns 0 means the peer closed, so it throws rather than looping
        /// forever. A read that stalls for 10 seconds ends in the stream's timeout exception.
        /// </summary>
        private static string ReadUntil(NetworkStream stream, string end)
        {
            var text = new StringBuilder();
            var buffer = new byte[8192];
            stream.ReadTimeout = 10000;
            while (!text.ToString().Contains(end))
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                if (read == 0)
                    throw new InvalidOperationException("Connection closed before " + end);
                text.Append(Encoding.UTF8.GetString(buffer, 0, read));
            }
            return text.ToString();
        }

        [Fact]
        public void LaunchSendsTheStudyWithItsPatientAndAccession()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint for
            // the setting below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var settings = new ApplicationSettings();
            settings.User.SetString("MiralioProxyAddress", "127.0.0.1");
            settings.User.SetInt("MiralioProxyPort", ((IPEndPoint)listener.LocalEndpoint).Port);
            var provider = new MiralioProvider();
            try
            {
                // Accepting starts before Initialize so that the connection Initialize opens is
                // caught; Result then blocks until it arrives.
                var accepted = listener.AcceptTcpClientAsync();
                provider.Initialize();
                using (TcpClient proxy = accepted.Result)
                {
                    NetworkStream stream = proxy.GetStream();
                    Assert.Contains("Client Type = Viewer", ReadUntil(stream, "Viewer"));

                    // The proxy reports its client status; only then does the viewer send.
                    var header = new MsgHeader("", "", "", DateTime.Now, "", DateTime.Now, "", GenderTypes.Other);
                    byte[] status = Encoding.UTF8.GetBytes(new MiralioMessage(header, new ClientStatusMsg()).ToXML());
                    stream.Write(status, 0, status.Length);
                    // Gives the provider time to handle the status message before Launch is
                    // called.
                    System.Threading.Thread.Sleep(1000);

                    provider.Launch(new Dictionary<string, string>
                    {
                        { "PATIENTID", "P77" }, { "LASTNAME", "Doe" }, { "FIRSTNAME", "Jane" }, { "DOB", "1970-05-06" },
                        { "STUDYUID", "1.2.3.4" }, { "STUDYDATETIME", "2020-01-02 03:04" }, { "MODALITY", "US" },
                        { "GENDER", "F" }, { "ACCESSIONNUMBER", "A7" }
                    });

                    string received = ReadUntil(stream, "</Message>");
                    // Anything received before the "<Message" tag is dropped so that the parser
                    // gets only the XML message.
                    var message = new MiralioMessage(received.Substring(received.IndexOf("<Message", StringComparison.Ordinal)));
                    Assert.Equal("P77", message.EnHeader.PatientID);
                    // The "F" passed as GENDER comes back as GenderTypes.Female in the header.
                    Assert.Equal(GenderTypes.Female, message.EnHeader.Gender);
                    Assert.IsType<OpenStudyMsg>(message.EnBody);
                    // OpenStudyMsg does not parse its metadata back, so it is read from the text.
                    Assert.Contains("Accession=\"A7\"", FIHtmlUtil.HtmlDecode(received));
                    // The provider remembers the launched STUDYUID, so the same UID matches.
                    Assert.True(provider.MatchesCardioStudy("1.2.3.4"));
                }
            }
            finally
            {
                provider.TearDown();
                listener.Stop();
                settings.User.DeleteSetting("MiralioProxyAddress");
                settings.User.DeleteSetting("MiralioProxyPort");
            }
        }
    }
}
