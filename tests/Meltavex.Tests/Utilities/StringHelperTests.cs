/*
 * Checks StringHelper's encoding of names for disk and its round trip back, and checks
 * CloseEnough, a case-insensitive comparison with an allowed number of edits whose ref flag
 * reports an exact match.
 */
using System.IO;
using Meltavex.Utilities;
using Xunit;

namespace Meltavex.Tests.Utilities
{
    public class StringHelperTests
    {
        [Fact]
        public void DiskNamesHoldNoPathCharactersAndDecodeBack()
        {
            const string patientId = "12/34:5%6*?";

            string name = patientId.EncodeForDiskIO();

            Assert.Equal(-1, name.IndexOfAny(new[] { '/', '\\', ':', '*', '?' }));
            Assert.Equal(-1, name.IndexOfAny(Path.GetInvalidFileNameChars()));
            Assert.Equal(patientId, StringHelper.DecodeString(name));
        }

        [Fact]
        public void CloseEnoughCountsEditsIgnoringCase()
        {
            bool exact = true;

            // Ignoring case, one deleted e separates the strings, which is within the limit of 1.
            // So the result is true and exact is cleared. The last call sets it back to true.
            Assert.True(StringHelper.CloseEnough("CT Chest", "ct chst", 1, ref exact));
            Assert.False(exact);
            Assert.False(StringHelper.CloseEnough("CT Chest", "MR Head", 3, ref exact));
            Assert.True(StringHelper.CloseEnough("Spine", "SPINE", 0, ref exact));
            Assert.True(exact);
        }
    }
}
