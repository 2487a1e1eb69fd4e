/*
 * Tests BitStreamSystem, a set of bits addressed by Vector3s, using a 10×10×10 cube filled row by
 * row. The tests cover the octree text round trip, the mean and variance, and dilation followed by
 * erosion.
 */
using Meltavex.PACS.Graphics;
using Xunit;

namespace Meltavex.Tests.Graphics
{
    public class BitStreamSystemTests
    {
        /// <summary>
        /// Each SetRange call sets to − from bits along x, starting at (from, y, z). Cube(60, 70)
        /// therefore sets 10 × 10 rows of 10, which is 1000 bits spanning 60..69 on every axis.
        /// </summary>
        static BitStreamSystem Cube(int from, int to)
        {
            var bits = new BitStreamSystem();
            for (int z = from; z < to; z++)
                for (int y = from; y < to; y++)
                    bits.SetRange(new Vector3s(from, y, z), to - from);
            return bits;
        }

        [Fact]
        public void OctreeTextRoundTripKeepsEveryBit()
        {
            BitStreamSystem bits = Cube(60, 70); // crosses block borders
            bits[new Vector3s(200, 3, 9)] = true;

            var back = new BitStreamSystem { Octree = bits.Octree };

            // 1000 cube bits plus the single bit at (200, 3, 9) make 1001.
            Assert.Equal(1001, back.Count());
            Assert.True(back.EqualBits(bits));
            Assert.True(back[new Vector3s(200, 3, 9)]);
        }

        [Fact]
        public void CentroidAndVarianceOfACube()
        {
            BitStreamSystem bits = Cube(60, 70);

            Vector3 avg = bits.Avg();
            // The values 60..69 on each axis average to (60 + 69) / 2 = 64.5.
            Assert.True(new Vector3(64.5f, 64.5f, 64.5f).EqualsAlmost(avg, 1e-3f), avg.ToString());
            // Ten evenly spaced values have variance (10^2 - 1) / 12.
            Assert.True(new Vector3(8.25f, 8.25f, 8.25f).EqualsAlmost(bits.Variance(avg), 1e-3f));
        }

        [Fact]
        public void DilateThenErodeRestoresACubeAwayFromTheBounds()
        {
            BitStreamSystem bits = Cube(10, 20);
            // The bounds run to 40, so a radius-1 dilation of the 10..19 cube never reaches them.
            var bounds = new Region3i(0, 0, 0, 40, 40, 40);

            BitStreamSystem grown = bits.Dilate(1, bounds);
            // Each of the six faces is 10 × 10 = 100 cells, giving 1000 + 600 = 1600. Edge and
            // corner cells are not added, because a radius-1 ball reaches only face neighbours.
            Assert.Equal(1000 + 6 * 100, grown.Count()); // a radius-1 ball adds one face layer each side
            Assert.True(grown.Erode(1, bounds).EqualBits(bits));
        }
    }
}
