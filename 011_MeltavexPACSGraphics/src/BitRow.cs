/*
 * Groups x coordinates that share one y and z into a row, starting from a single x. Two rows are
 * equal when y, z and the x values match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics
{
    public class BitRow : IEquatable<BitRow>
    {
        public short Y, Z;
        public List<short> Xs;

        public BitRow(short x, short y, short z)
        {
            Xs = new List<short>();
            Xs.Add(x);
            Y = y; Z = z;
        }

        /// <summary>
        /// Xs are compared in order, so rows holding x values 1,2 and 2,1 are unequal.
        /// </summary>
        public bool Equals(BitRow other)
        {
            return
                Y == other.Y
                &&
                Z == other.Z
                &&
                Xs.SequenceEqual(other.Xs);
        }
    }
}
