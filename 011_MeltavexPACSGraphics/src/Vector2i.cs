/*
 * A pair of integer coordinates with public fields and no arithmetic or equality members of its
 * own.
 */
using System;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// A two-component integer vector.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("({X}, {Y})")]
    public struct Vector2i
    {
        public int X;
        public int Y;

        public Vector2i(int x, int y)
        {
            X = x; Y = y;
        }
    }
}
