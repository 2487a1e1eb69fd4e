/*
 * Holds a grid position with its step count and a 64-bit trail of earlier positions. Each byte of
 * the trail is one straight run, with the newest run in the high byte. Up to eight runs fit; older
 * ones shift out at the low end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics.Drawing
{
    [Serializable]
    [DebuggerDisplay("({V.X},{V.Y},{V.Z}) : {Step}")]
    struct Vector3sStep
    {
        public Vector3s V;
        public short Step;
        /// <summary>
        /// Byte layout: bits 0-1 x, 2-3 y, 4-5 z (low bit nonzero, high bit negative); the top two
        /// bits hold the run length minus one, so runs are 1 to 4 cells.
        /// </summary>
        public ulong Path;

        public Vector3sStep(Vector3s v, int step)
        {
            V = v;
            Step = (short)step;
            Path = 0;
        }

        public Vector3sStep(Vector3s v, int step, Vector3sStep last)
        {
            V = v;
            Step = (short)step;
            Path = last.Path;
            AddOffset(last.V);
        }

        public IEnumerable<Vector3s> GetPath()
        {
            Vector3s last = V;
            for (int i = 0; i < 8; i++)
            {
                // Takes byte i counted from the high end; zero bytes are empty slots.
                ulong u = (Path << (i * 8)) >> 56;
                if (u == 0)
                    continue;

                int count = (int)(u >> 6) + 1;
                short dx = DecodeXYZ(u);
                short dy = DecodeXYZ(u >> 2);
                short dz = DecodeXYZ(u >> 4);
                last += new Vector3s(dx, dy, dz) * count;
                yield return last;
            }
        }

        private ulong AddOffset(Vector3s last)
        {
            int dx = last.X - V.X;
            int dy = last.Y - V.Y;
            int dz = last.Z - V.Z;
            // Example: V=(3,5,5) and last=(5,5,5) give dx=2, count 2, byte 0x41; GetPath decodes
            // length 2 in +x and returns (5,5,5). Moves longer than 4 are split into several
            // bytes.
            int count = Math.Max(Math.Abs(dx), Math.Max(Math.Abs(dy), Math.Abs(dz)));

            int u = (dx < 0 ? 0b0010 : 0) | (dx * dx > 0 ? 0b0001 : 0)
                  | ((dy < 0 ? 0b0010 : 0) | (dy * dy > 0 ? 0b0001 : 0)) << 2
                  | ((dz < 0 ? 0b0010 : 0) | (dz * dz > 0 ? 0b0001 : 0)) << 4;

            while(count > 0)
            {
                int sub = Math.Min(count, 4);
                count -= sub;
                Path = Path >> 8;
                ulong c = ((ulong)sub - 1) << 62 | (ulong)u << (64 - 8);
                Path |= c;
            }

            return 0;
        }

        /// <summary>
        /// 01 gives 1, 11 gives -1, 00 gives 0.
        /// </summary>
        private static short DecodeXYZ(ulong u)
        {
            short ret = 0;
            if ((u & (1)) != 0)
                ret = 1;
            if ((u & (2)) != 0)
                ret = (short)-ret;
            return ret;
        }
    }
}
