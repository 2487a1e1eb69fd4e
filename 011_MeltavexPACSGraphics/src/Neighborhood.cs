namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// 3x3x3 neighborhood represented as uint64 bitfields,
    /// one field per position, so that each bit holds an independent neighborhood.
    /// </summary>

    /// <remarks>
    /// Within the 3x3x3 neighborhood volume, the indexing convention is as follows:
    /// mxyz denotes element [x,y,z].
    /// Coordinate [0,0,0] corresponds to m000 and thus m222 corresponds to [2,2,2].
    /// So for example:
    /// [0,0,0] is -x, -y, -z;
    /// [2,2,2] is +x, +y, +z.
    /// </remarks>
    public class Neighborhood
    {
        /// <summary>
        /// Bit i of all 27 fields together forms neighborhood i, so one instance holds 64
        /// independent 3x3x3 patterns and every operation below acts on all 64 lanes at once.
        /// </summary>
        public ulong m000, m100, m200, m010, m110, m210, m020, m120, m220, m001, m101, m201, m011, m111, m211, m021, m121, m221, m002, m102, m202, m012, m112, m212, m022, m122, m222;

        /// <summary>
        /// Clear the neighborhood.
        /// </summary>
        public void Clear()
        {
            m000 = 0;
            m100 = 0;
            m200 = 0;
            m010 = 0;
            m110 = 0;
            m210 = 0;
            m020 = 0;
            m120 = 0;
            m220 = 0;
            m001 = 0;
            m101 = 0;
            m201 = 0;
            m011 = 0;
            m111 = 0;
            m211 = 0;
            m021 = 0;
            m121 = 0;
            m221 = 0;
            m002 = 0;
            m102 = 0;
            m202 = 0;
            m012 = 0;
            m112 = 0;
            m212 = 0;
            m022 = 0;
            m122 = 0;
            m222 = 0;
        }

        /// <summary>
        /// Transform the 3x3x3 neighborhood pattern
        /// with symmetries of the space group.
        /// </summary>
        /// <param name="t">a <see cref="NeighborTransform"/> value</param>
        public void Transform(NeighborTransform t)
        {
            // Transposes are applied before reflections; these operations do not commute, so
            // changing this order yields a different symmetry for the same flag combination.
            if ((t & NeighborTransform.TransposeXY) != 0)
                TransposeXY();
            if ((t & NeighborTransform.TransposeXZ) != 0)
                TransposeXZ();
            if ((t & NeighborTransform.ReflectY) != 0)
                ReflectY();
            if ((t & NeighborTransform.ReflectZ) != 0)
                ReflectZ();
        }

        /// <summary>
        /// Reflect neighborhood pattern in Y
        /// (+y to -y, -y to +y)
        /// </summary>
        public void ReflectY()
        {
            // Only the y=0 and y=2 planes are swapped; the y=1 plane, including the centre m111,
            // maps onto itself.
            ulong t;
            t = m000;
            m000 = m020;
            m020 = t;

            t = m100;
            m100 = m120;
            m120 = t;

            t = m200;
            m200 = m220;
            m220 = t;

            t = m001;
            m001 = m021;
            m021 = t;

            t = m101;
            m101 = m121;
            m121 = t;

            t = m201;
            m201 = m221;
            m221 = t;

            t = m002;
            m002 = m022;
            m022 = t;

            t = m102;
            m102 = m122;
            m122 = t;

            t = m202;
            m202 = m222;
            m222 = t;
        }

        /// <summary>
        /// Reflect neighborhood pattern in Z
        /// (+z to -z, -z to +z)
        /// </summary>
        public void ReflectZ()
        {
            // Only the z=0 and z=2 planes are swapped; the z=1 plane, including the centre, stays
            // in place.
            ulong t;

            t = m000;
            m000 = m002;
            m002 = t;

            t = m100;
            m100 = m102;
            m102 = t;

            t = m200;
            m200 = m202;
            m202 = t;

            t = m010;
            m010 = m012;
            m012 = t;

            t = m110;
            m110 = m112;
            m112 = t;

            t = m210;
            m210 = m212;
            m212 = t;

            t = m020;
            m020 = m022;
            m022 = t;

            t = m120;
            m120 = m122;
            m122 = t;

            t = m220;
            m220 = m222;
            m222 = t;
        }

        /// <summary>
        /// Transpose neighborhood pattern about the XY plane
        /// (+x to +y, +y to +x, -x to -y, -y to -x)
        /// </summary>
        public void TransposeXY()
        {
            // Swaps the x and y indices with z fixed; the elements with x equal to y (m000, m110,
            // m220 and their z counterparts) are unchanged and are not touched.
            ulong t;

            t = m100;
            m100 = m010;
            m010 = t;

            t = m200;
            m200 = m020;
            m020 = t;

            t = m210;
            m210 = m120;
            m120 = t;

            t = m101;
            m101 = m011;
            m011 = t;

            t = m201;
            m201 = m021;
            m021 = t;

            t = m211;
            m211 = m121;
            m121 = t;

            t = m102;
            m102 = m012;
            m012 = t;

            t = m202;
            m202 = m022;
            m022 = t;

            t = m212;
            m212 = m122;
            m122 = t;
        }

        /// <summary>
        /// Transpose neighborhood pattern about the XZ plane
        /// (+x to +z, +z to +x, -x to -z, -z to -x)
        /// </summary>
        public void TransposeXZ()
        {
            // Swaps the x and z indices with y fixed; the elements with x equal to z stay in
            // place.
            ulong t;

            t = m100;
            m100 = m001;
            m001 = t;

            t = m200;
            m200 = m002;
            m002 = t;

            t = m110;
            m110 = m011;
            m011 = t;

            t = m210;
            m210 = m012;
            m012 = t;

            t = m120;
            m120 = m021;
            m021 = t;

            t = m220;
            m220 = m022;
            m022 = t;

            t = m201;
            m201 = m102;
            m102 = t;

            t = m211;
            m211 = m112;
            m112 = t;

            t = m221;
            m221 = m122;
            m122 = t;
        }

        /// <summary>
        /// Skeletize (thin) the voxels within the 3x3x3 octet
        /// </summary>
        /// <returns>the center voxel bits that remain after thinning</returns>
        public ulong Thin()
        {
            // The intermediate ORs below are shared by several terms of x1; each one is set in a
            // lane if any of the listed neighbours is set there.
            ulong m001_or_m101 = (m001 | m101);
            ulong m102_or_m202 = (m102 | m202);
            ulong m000_m100_or_m200 = (m000 | m100 | m200);
            ulong m100_m110_or_m101 = (m100 | m110 | m101);
            ulong m010_m110_m210_m020_m120_m220 = (m010 | m110 | m210 | m020 | m120 | m220);
            ulong m001_or_m101_or_201 = (m001_or_m101 | m201);
            ulong m011_or_21_or_21_or_21 = (m011 | m211 | m021 | m221);
            ulong m002_or_m102_or_m202 = (m002 | m102_or_m202);
            ulong m012_or_m212 = (m012 | m212 | m022 | m222);

            // v00 is set only where exactly one of m010 and m001 is set; v10 does the same for
            // m210 and m201.
            ulong v00 = (m010 ^ m001);
            ulong v10 = (m210 ^ m201);

            // assign 121 and 112 to m and perform various operations with this (as it is a variable frequently re-used)
            ulong m = (m121 & m112);

            // n0 is clear only where m010 and m001 are both set; n1 does the same for m210 and
            // m201.
            ulong n0 = ~(m010 & m001);
            ulong n1 = ~(m210 & m201);

            // x1 marks, per lane, the centre voxels that a deletion template matches. The template
            // is written for one fixed orientation; Transform changes the pattern, not these
            // terms.
            ulong x1 =
                  (m121 & ~(m000_m100_or_m200 | m001_or_m101_or_201 | m002_or_m102_or_m202)
                        & (m010_m110_m210_m020_m120_m220 | m112 | m122 | m011_or_21_or_21_or_21 | m012_or_m212))

                | (m112 & ~(m000_m100_or_m200 | m010_m110_m210_m020_m120_m220)
                        & (m001_or_m101_or_201 | m121 | m002_or_m102_or_m202 | m122 | m011_or_21_or_21_or_21 | m012_or_m212))

                | (m122 & ~(m000_m100_or_m200 | m010_m110_m210_m020_m120_m220 | m001_or_m101_or_201 | m002_or_m102_or_m202)
                        & (m011_or_21_or_21_or_21 | m012_or_m212))

                | (m & ~(m000_m100_or_m200 | m100_m110_or_m101) & n0 & n1)
                | (m200 & m & ~(m000 | m100_m110_or_m101) & n0 & v10)
                | (m000 & m & ~(m200 | m100_m110_or_m101) & n1 & v00)
                | (m211 & m & ~(m000 | m100_m110_or_m101) & n0)

                | (m011 & m & ~(m200 | m100_m110_or_m101) & n1)
                | (m000 & m211 & m & ~(m100_m110_or_m101) & v00)
                | (m200 & m011 & m & ~(m100_m110_or_m101) & v10)
                | (m221 & m122 & ~(m000_m100_or_m200 | m010 | m110 | m020 | m120
                    | m001_or_m101_or_201 | m002_or_m102_or_m202))
                | (m021 & m122 & ~(m000_m100_or_m200 | m110 | m210 | m120 | m220
                    | m001_or_m101_or_201 | m002_or_m102_or_m202))
                | (m212 & m122 & ~(m000_m100_or_m200 | m010_m110_m210_m020_m120_m220
                    | m001_or_m101
                    | m002
                    | m102))

                | (m012 & m122 & ~(m000_m100_or_m200
                    | m010_m110_m210_m020_m120_m220
                    | m101
                    | m201
                    | m102_or_m202));

            // A lane keeps its centre bit only if it was set and no template term matched. A lane
            // with an empty centre always returns 0, for example m111 = 0b1011 and x1 = 0b0010
            // give 0b1001.
            return m111 & ~x1;
        }
    }
}
