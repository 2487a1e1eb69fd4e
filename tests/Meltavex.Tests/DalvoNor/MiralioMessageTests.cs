/*
 * A message with markup characters in its header and body is built, turned into XML and parsed
 * back. The body text is written entity-escaped inside a CDATA section, and the header fields and
 * body type come back unchanged.
 */
using System;
using DalvoNor;
using Xunit;

namespace Meltavex.Tests.DalvoNor
{
    public class MiralioMessageTests
    {
        [Fact]
        public void OpenStudyMessageSurvivesTheWireWithItsMarkupCharactersEscaped()
        {
            var header = new MsgHeader("P<1>", "O'Brien & Sons", "Ann \"Jo\"", new DateTime(1970, 5, 6), "S1",
                new DateTime(2020, 1, 2, 3, 4, 0), "US", GenderTypes.Female);
            var sent = new MiralioMessage(header, new OpenStudyMsg(42, "a<b>&c"));

            string xml = sent.ToXML();
            var received = new MiralioMessage(xml);

            // The body text is both entity-escaped and wrapped in CDATA.
            Assert.Contains("<![CDATA[a&lt;b&gt;&amp;c]]>", xml);
            Assert.Equal("P<1>", received.EnHeader.PatientID);
            Assert.Equal("O'Brien & Sons", received.EnHeader.LastName);
            Assert.Equal("Ann \"Jo\"", received.EnHeader.FirstName);
            Assert.Equal(GenderTypes.Female, received.EnHeader.Gender);
            var body = Assert.IsType<OpenStudyMsg>(received.EnBody);
            // The first argument given to OpenStudyMsg is read back as FileSize.
            Assert.Equal(42, body.FileSize);
        }
    }
}
