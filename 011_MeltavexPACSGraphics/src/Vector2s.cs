/*
 * A two-component vector of shorts. It converts explicitly to and from Vector2i and Vector2,
 * supports component-wise arithmetic, and is stored in XML as one "xy" attribute. Most operators
 * compute in int and then cast to short. In the default unchecked context the cast keeps the low
 * 16 bits, so results outside the short range wrap around.
 */
using System;

namespace Meltavex.PACS.Graphics
{
	[System.Diagnostics.DebuggerDisplay("({X}, {Y})")]
	public struct Vector2s : IEquatable<Vector2s>
	{
        /// <summary>
        /// X and Y are left out of XML serialization and are written only through SerializedValue.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public short X;
        [System.Xml.Serialization.XmlIgnore]
        public short Y;

		/// <summary>Returns an empty vector</summary>
		public static Vector2s Zero {
			get {
				// The default struct value, which is (0, 0).
				return new Vector2s();
			}
		}

		public static Vector2s MinValue {
			get {
				return new Vector2s(short.MinValue, short.MinValue);
			}
		}

		public static Vector2s MaxValue {
			get {
				return new Vector2s(short.MaxValue, short.MaxValue);
			}
		}

		public Vector2s(short x, short y) {
			X = x;
			Y = y;
		}

		/// <summary>
		/// Narrowing cast: 40000 becomes 40000 - 65536 = -25536.
		/// </summary>
		public Vector2s(int x, int y) {
			X = (short) x;
			Y = (short) y;
		}

		#region Operators and equality

		public bool Equals(Vector2s other) {
				return X == other.X && Y == other.Y;
		}

		public override bool Equals(object obj) {
			return obj is Vector2s && Equals((Vector2s) obj);
		}

		public static bool operator ==(Vector2s a, Vector2s b) {
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=(Vector2s a, Vector2s b) {
			return a.X != b.X || a.Y != b.Y;
		}

		/// <summary>
		/// Shorts sign-extend to int before the shift and XOR, e.g. (1, 1) hashes to 1 ^ 1024 =
		/// 1025.
		/// </summary>
		public override int GetHashCode() {
			return X ^ (Y << 10);
		}

		public override string ToString() {
			return string.Format("({0}, {1})", X, Y);
		}

		/// <summary>Used for Xml Serialization.  Not designed to be used directly in code.</summary>
		[System.Xml.Serialization.XmlAttribute("xy")]
		public string SerializedValue {
			// The getter packs X and Y into an int array for Util.IntsToString. The setter reads
			// elements 0 and 1 of Util.StringToInts, so the parsed array must hold at least two
			// values.
			get {
				int[] array = new int[]{ X, Y };
				return Util.IntsToString(array);
			}
			set {
				int[] array = Util.StringToInts(value);
				X = (short)array[0];
				Y = (short)array[1];
			}
		}

        public static explicit operator Vector2i(Vector2s v) {
            return new Vector2i(v.X, v.Y);
        }

        public static explicit operator Vector2s(Vector2i v) {
            return new Vector2s(v.X, v.Y);
        }

        public static explicit operator Vector2(Vector2s v) {
            return new Vector2(v.X, v.Y);
        }

        /// <summary>
        /// The cast truncates toward zero: (2.7, -2.7) becomes (2, -2), while Floor would give (2,
        /// -3).
        /// </summary>
        public static explicit operator Vector2s(Vector2 v) {
            return new Vector2s((short) v.X, (short) v.Y);
        }

        /// <summary>
        /// a is a copy, so changing it leaves the caller's value untouched. The short compound
        /// assignment wraps, e.g. 32767 + 1 gives -32768.
        /// </summary>
        public static Vector2s operator +(Vector2s a, Vector2s b) {
            a.X += b.X;
            a.Y += b.Y;
            return a;
        }

        public static Vector2s operator -(Vector2s a, Vector2s b) {
            a.X -= b.X;
            a.Y -= b.Y;
            return a;
        }

        /// <summary>
        /// Negation happens in int and goes through the int constructor, so -(-32768) = 32768 wraps
        /// back to -32768.
        /// </summary>
        public static Vector2s operator -(Vector2s v) {
            return new Vector2s(-v.X, -v.Y);
        }

		public static Vector2s operator *(Vector2s v, int i) {
			return new Vector2s(v.X * i, v.Y * i);
		}

		public static Vector2s operator *(int i, Vector2s v) {
			return new Vector2s(v.X * i, v.Y * i);
		}

        public static Vector2s operator *(Vector2s a, Vector2s b) {
            return new Vector2s(a.X * b.X, a.Y * b.Y);
        }

		/// <summary>
		/// Integer division truncates toward zero, e.g. (7, -7) / 2 gives (3, -3); i = 0 throws
		/// DivideByZeroException.
		/// </summary>
		public static Vector2s operator /(Vector2s v, int i) {
			return new Vector2s((short)(v.X / i), (short)(v.Y / i));
		}

        public static Vector2s operator %(Vector2s v, short s) {
            return new Vector2s(v.X % s, v.Y % s);
        }

        public static Vector2s operator %(Vector2s a, Vector2s b) {
            return new Vector2s(a.X % b.X, a.Y % b.Y);
        }

		#endregion

		#region Helpful functions

		public bool IsZero() {
			return X == 0 && Y == 0;
		}

		/// <summary>
		/// Computed in int, e.g. (3, 4) gives 25, and Length gives 5.
		/// </summary>
		public int LengthSq {
			get {
                return X * X + Y * Y;
            }
		}

		public double Length {
			get {
                return Math.Sqrt(LengthSq);
            }
		}

		/// <summary>Returns the larger of the two dimensions (width or height) </summary>
		public int LargestDim {
			get {
				short a = Math.Abs(X);
				int b = Math.Abs(Y);
				return Math.Max(a, b);
			}
		}

        public static int Dot(Vector2s a, Vector2s b) {
            return a.X * b.X + a.Y * b.Y;
        }

        public static Vector2s Floor(Vector2 v) {
            return new Vector2s((short)Math.Floor(v.X), (short)Math.Floor(v.Y));
        }

        public static Vector2s Ceiling(Vector2 v) {
            return new Vector2s((short)Math.Ceiling(v.X), (short)Math.Ceiling(v.Y));
        }

        /// <summary>
        /// Math.Round rounds midpoints to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public static Vector2s Round(Vector2 v) {
            return new Vector2s((short)Math.Round(v.X), (short)Math.Round(v.Y));
        }

        /// <summary>
        /// Works on the copy a, taking the larger value of each component on its own, e.g. (1, 5)
        /// and (3, 2) give (3, 5).
        /// </summary>
        public static Vector2s Max(Vector2s a, Vector2s b) {
			a.X = Math.Max(a.X, b.X);
			a.Y = Math.Max(a.Y, b.Y);
			return a;
		}

        public static Vector2s Min(Vector2s a, Vector2s b) {
			a.X = Math.Min(a.X, b.X);
			a.Y = Math.Min(a.Y, b.Y);
			return a;
		}

		public static Vector2s Abs(Vector2s v) {
			return new Vector2s(Math.Abs(v.X), Math.Abs(v.Y));
		}

		#endregion

		/// <summary>
		/// Nine offsets: the eight neighbours in row order from (-1,-1) to (1,1), skipping the
		/// centre, with the centre (0,0) last.
		/// </summary>
		public static readonly Vector2s[] Neighborhood9 = new Vector2s[]{new Vector2s(-1,-1), new Vector2s(0,-1),
		new Vector2s(1,-1), new Vector2s(-1,0), new Vector2s(1,0), new Vector2s(-1,1), new Vector2s(0,1),
		new Vector2s(1,1), new Vector2s()};
	}
}
