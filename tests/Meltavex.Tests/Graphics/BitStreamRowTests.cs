using Meltavex.PACS.Graphics;
using Xunit;

namespace Meltavex.Tests.Graphics
{
    /// <summary>
    /// The mammography quadrant zoom finds the breast tissue's box from the padding mask, row by
    /// row, with the first and last set bit of each row.
    /// </summary>
    public class BitStreamRowTests
    {
        [Fact]
        public void FirstAndLastSetBitOfARowAreWorldPositionsAcrossWords()
        {
            // A box whose origin is not zero, and a run crossing two 64-bit word borders.
            var mask = new BitStream(10, 0, 0, 200, 8, 1);
            mask.SetRange(new Vector3s(70, 5, 0), 61); // x 70 .. 130

            Assert.True(mask.AnyInRow(5, 0));
            Assert.Equal(70, mask.GetFirstSetBitPositionInRow(5, 0));
            Assert.Equal(130, mask.GetLastSetBitPositionInRow(5, 0));

            Assert.False(mask.AnyInRow(4, 0));
            Assert.Equal(-1, mask.GetFirstSetBitPositionInRow(4, 0));
            Assert.Equal(-1, mask.GetLastSetBitPositionInRow(4, 0));
        }
    }
}
