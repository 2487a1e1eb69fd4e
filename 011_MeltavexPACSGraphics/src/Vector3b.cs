/*
 * Holds three signed-byte components, with Zero, MinValue and MaxValue instances and exact
 * componentwise equality.
 */
using System;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics
{
    [DebuggerDisplay( "({X}, {Y}, {Z})" )]
    public struct Vector3b:IEquatable<Vector3b>
    {
        public sbyte X;
        public sbyte Y;
        public sbyte Z;

        public static Vector3b Zero
        {
            // The default struct, with all components 0.
            get { return new Vector3b(); }
        }

        public static Vector3b MinValue
        {
            // Every component at its sbyte limit, -128 here and 127 in MaxValue.
            get { return new Vector3b( SByte.MinValue, SByte.MinValue, SByte.MinValue ); }
        }

        public static Vector3b MaxValue
        {
            get { return new Vector3b( SByte.MaxValue, SByte.MaxValue, SByte.MaxValue ); }
        }

        public Vector3b( sbyte x, sbyte y, sbyte z )
        {
            X = x; Y = y; Z = z;
        }

        public bool Equals(Vector3b other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }
    }
}
