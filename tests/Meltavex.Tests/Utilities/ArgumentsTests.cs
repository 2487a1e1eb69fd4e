/*
 * Checks the two ways Arguments is built, from command-line tokens and from a query string, with
 * keys looked up regardless of case.
 */
using Meltavex.Utilities;
using Xunit;

namespace Meltavex.Tests.Utilities
{
    public class ArgumentsTests
    {
        [Fact]
        public void CommandLineFormsParseCaseInsensitively()
        {
            // Slash and dash prefixes, both = and : separators, a bare flag and a token without a
            // prefix are all parsed. A key with no value maps to an empty string.
            var arguments = new Arguments(new[] { "/PatientUID=1.2.3", "-dt=Debug", "/cs", "/Exit:true", "stray=" });

            Assert.Equal("1.2.3", arguments["patientuid"]);
            Assert.Equal("Debug", arguments["DT"]);
            Assert.True(arguments.ContainsKey("cs"));
            Assert.Equal(string.Empty, arguments["cs"]);
            Assert.Equal("true", arguments["Exit"]);
            Assert.Equal(string.Empty, arguments["stray"]);
        }

        [Fact]
        public void QueryStringIsDecoded()
        {
            var arguments = new Arguments("?StudyUID=1.2.3&Accession=A%20B");

            Assert.Equal("1.2.3", arguments["studyuid"]);
            Assert.Equal("A B", arguments["Accession"]);
        }
    }
}
