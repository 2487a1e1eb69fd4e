using System;
using System.Collections.Generic;
using System.Linq;
using Point = System.Drawing.Point;
using Meltavex.PACS.Graphics.Hardware;

namespace Meltavex.PACS.Graphics
{
	/// <summary>
	/// Static helpers shared by the graphics code; the methods hold no state except the shared
	/// random generator.
	/// </summary>
	public static class Util
	{
		// ------------------------------------------------------------------------
		/// <summary>
		/// Returns the value clamped to the inclusive range of min and max.
		/// </summary>
		// ------------------------------------------------------------------------
		public static T Limit<T>(this T value, T minValue, T maxValue) where T : IComparable
		{
			// CompareTo is tested against exactly -1 and 1, so a type whose CompareTo returns
			// other negative or positive values passes through unclamped.
			if (value.CompareTo(minValue) == -1)
				return minValue;

			if (value.CompareTo(maxValue) == 1)
				return maxValue;

			return value;
		}

		/// <summary>
		/// Returns next power^2
		/// </summary>
		/// <param name="number">Number to work on</param>
		/// <returns>next power of 2</returns>
		public static int NextPower2(int number)
		{
			// Only shifts 0 to 30 are tried, so inputs above 2^30 come back unchanged; zero and
			// negative inputs return 1.
			for (var i = 0; i < 31; ++i)
			{
				var x = 1 << i;
				if (x >= number)
					return x;
			}
			return number;
		}

		public static int RoundToInt(float number)
		{
			// Math.Round uses banker's rounding, so 2.5 gives 2 and 3.5 gives 4.
			return (int)Math.Round(number);
		}

		public static int Ceiling(this float number)
		{
			return (int)Math.Ceiling(number);
		}


		public static bool IsValidNotInfinity(this float number)
		{
			return (!float.IsNaN(number) && !float.IsInfinity(number));
		}

		public static int PixelSize(PixelType type)
		{
			switch (type)
			{
				// Throws for any type not listed, including ABGR and ARGB10, which PixelChannels
				// does accept.
				default: throw new Exception("Unknown pixel size: " + type);
				case PixelType.UnsignedByte: return 1;
				case PixelType.UnsignedShort: return 2;
				case PixelType.SignedShort: return 2;
				case PixelType.A8L8: return 2;
				case PixelType.RGB: return 3;
				case PixelType.ARGB: return 4;
				case PixelType.ABGR10: return 4; // 10bits for RGB (30bits overall)
				case PixelType.ABGR16: return 4 * 2; // 16bits for each
				case PixelType.ABGR16F: return 4 * 2; // 16bits for each
				case PixelType.ABGR32F: return 4 * 4; // 32bits for each
				case PixelType.Float: return 4;
			}
		}

		public static int PixelChannels(PixelType type)
		{
			switch (type)
			{
				case PixelType.UnsignedByte: 
				case PixelType.UnsignedShort:
				case PixelType.SignedShort:
				case PixelType.Float:
					return 1;
				case PixelType.RGB:
					return 3;
				case PixelType.ABGR:
				case PixelType.ARGB:
				case PixelType.ARGB10: // 10bits for RGB (30bits overall)
				case PixelType.ABGR10: // 10bits for RGB (30bits overall)
				case PixelType.ABGR16: // 16bits for each
				case PixelType.ABGR16F: // 16bits for each
				case PixelType.ABGR32F:
				case PixelType.A8L8:
				// Unknown types fall through to four channels here instead of throwing as
				// PixelSize does.
				default:
				return 4;
			}
		}

		/// <summary>
		/// See http://www.cs.cmu.edu/afs/cs/academic/class/15869-f11/www/readings/briceno03_float.pdf
		/// </summary>
		/// <param name="h"></param>
		/// <returns></returns>
		public static float HalfToFloat(UInt16 h)
		{
			// The half's sign bit 15 moves to float bit 31.
			UInt32 s = ((UInt32)(h) & 0x8000) << (16);
			UInt32 e = ((UInt32)(h) >> (10)) & 0x1F;
			UInt32 m = (UInt32)(h) & 0x3FF;

			// Signed zero skips all branches and keeps only the sign, giving +0 or -0.
			if ((h & 0x7FFF) != 0)
			{
				// Exponent 31 is infinity or NaN; the mantissa is kept so NaN stays NaN.
				if (e == 31)
				{
					e = 0xFF << 23;
					m = m << 13;    // zero-extend 10 bit to 23
				}
				else if (e == 0)
				{
					// A denormal half is normalized by shifting until the implicit bit 1024
					// appears; shift counts the extra shifts beyond the first, and the exponent is
					// lowered by it.
					int shift = -1;
					do
					{
						shift++;
						m <<= 1;
					}
					while ((m & 1024) == 0);

					// Rebias from 15 to 127; unsigned wraparound in e - 15 cancels out after
					// adding 127.
					e = (uint)((e - 15 + 127 - shift) << 23);
					// Drops the now-implicit leading bit before widening to 23 bits.
					m = (m & 1023) << 13;
				}
				else
				{
					// Example: half exponent 15 (value 1.x) becomes float exponent 127.
					e = ((e - 15 + 127) << 23);
					m = m << 13;    // zero-extend 10-bit mantissa to 23-bits
				}
			}

			UInt32 both = s | e | m;
			return BitConverter.ToSingle(BitConverter.GetBytes(both), 0);
		}

		/// <summary>
		/// See http://www.cs.cmu.edu/afs/cs/academic/class/15869-f11/www/readings/briceno03_float.pdf
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static UInt16 FloatToHalf(float f)
		{
			UInt32 x = BitConverter.ToUInt32(BitConverter.GetBytes(f), 0);
			UInt32 s = (x >> 31) & 0x1;
			int e = ((int)(x >> 23) & 0xff);
			UInt32 m = x & 0x7fffff;

			// Float NaN mantissas whose set bits are all in the low 13 bits shift to zero and come
			// out as half infinity.
			if (e == 0xFF)		// Infinity or Nan
			{
				e = 0x1F;
				m >>= 13;			// zero-extend 23 bit to 10
			}
			else if (e == 0)		// Zero
			{
				e = 0;
				m = 0;				// Not creating denormal numbers
			}
			else
			{
				e = e - 127 + 15;
				// Values beyond half range saturate to infinity rather than the largest finite
				// half.
				if (e >= 0x1F)
				{
					e = 0x1F;
					m = 0;
				}
				else if (e <= 0)
				{
					// e <= 0 means the result is a half denormal; when more than 24 bits would be
					// shifted out, nothing remains.
					if (14 - e > 24)
					{
						// Too small to register anything in mantissa
						m = 0;
					}
					else
					{
						// Restores the implicit leading 1 so it shifts into the denormal mantissa.
						m = m | 0x800000;
						bool roundHack = false;
						// Tests the bit just below the kept bits to round half up.
						if (((m >> (13 - e)) & 1) != 0)
							roundHack = true;

						m = m >> (14 - e);
						if (roundHack)
							m++;
					}
					e = 0; // Smaller than half
				}
				else
				{
					// Round half up on bit 12; a carry into bit 23 spills into the exponent field
					// through the OR on assembly.
					if ((m & 0x1000) != 0)
						m = m + 0x1000;			// Round

					m >>= 13;					// zero-extend 23 bit to 10
				}
			}

			UInt16 h = (UInt16)((s << 15) | (e << 10) | (m));
			return h;
		}

		#region Randoms
		/// <summary>
		/// One shared System.Random instance; it is not thread-safe, so concurrent calls can
		/// corrupt its state.
		/// </summary>
		private static readonly Random _random = new Random();

		public static int Rand(int max)
		{
			return _random.Next(max);
		}

		public static float Rand1_1
		{
			get { return (float) (_random.NextDouble()*2 - 1); }
		}

		public static float Rand0_1
		{
			get { return (float) _random.NextDouble(); }
		}
		#endregion

		/// <summary>
		/// Cuts off string after first "\0" character
		/// </summary>
		/// <param name="s">String to cleanup</param>
		/// <returns></returns>
		public static string CleanupNullTermString(string s)
		{
			int nullIndex = s.IndexOf("\0");
			// An index of 0 (leading null) also returns the string unchanged, not an empty string.
			if (nullIndex <= 0)
				return s;
			return s.Remove(nullIndex);
		}

		public static string NullTerminateString(string s)
		{
			// A string that starts with a null character has index 0 and still gets another
			// appended.
			if (s.IndexOf("\0") > 0)
				return s;
			return s + "\0";
		}

		/// <summary>
		/// Gets the biggest cube of a power of 2 that is not larger than specified number
		/// </summary>
		/// <param name="number"></param>
		/// <returns></returns>
		public static int BiggestCubicSmallerThan(uint number)
		{
			int val = 1;
			// Tries 1024 down to 2; if even 8 (2^3) exceeds number, 1 is returned. Example:
			// 1,000,000 gives 64 since 128^3 exceeds it.
			for (int i = 10; i > 0; i--)
			{
				int v = 1 << i;
				// v*v*v is an int compared with a uint; at v = 1024 the product is 2^30, still
				// within int range.
				if (v * v * v <= number)
				{
					val = v;
					break;
				}
			}
			return val;
		}

		/// <summary>
		/// Returns null for an empty list; on ties the first card with the largest memory wins.
		/// </summary>
		public static GraphicsCard GetGfxCardWithMostMemory(List<GraphicsCard> gfxCards)
		{
			// No card available
			GraphicsCard gfxCard = null;
			
			// Search for biggest card
			long maxMemory = long.MinValue;
			foreach (var curCard in gfxCards)
			{
				if ((long) curCard.Memory <= maxMemory) continue;
				
				maxMemory = (long) curCard.Memory;
				gfxCard = curCard;
			}
			
			return gfxCard;
		}

		public static bool IsMostlyClockwise(IList<Vector2> points)
		{
			Vector3 sum = Vector3.Zero;
			for (int k = 0; k < points.Count; k++)
			{
				// Sums the z of the cross product of each consecutive edge pair; a negative sum
				// means clockwise turns dominate in this coordinate system.
				int j = (k + 1)%points.Count;
				int i = (k + 2)%points.Count;

				Vector3 edge1 = new Vector3(points[j]-points[k],0);
				Vector3 edge2 = new Vector3(points[i]-points[j],0);

				Vector3 cross = Vector3.Cross(edge1, edge2);
				sum += cross;
			}

			return sum.Z < 0;
		}
	
		/// <summary>
		/// Intended to divide, where the mod will be positive and as close to zero as possible, and the div will adjust clamp getting there.
		/// </summary>
		/// <param name="numerator"></param>
		/// <param name="denominator"></param>
		/// <param name="div"></param>
		/// <param name="mod"></param>
		public static void DivAndModRoundDown(int numerator, int denominator, out int div, out int mod)
		{
			// numerator % denominator >> 31 is -1 for a negative remainder, giving floor division.
			// Example: -7, 2 gives div -4, mod 1. Only holds for positive denominators.
			div = numerator / denominator + (numerator % denominator >> 31);
			mod = numerator - denominator * div;
		}

		public static double RadiusFromVolume(double volume)
		{
			// Inverse of V = 4/3 pi r^3.
			return Math.Pow(3 * volume / 4 / Math.PI, 1.0/3.0);
		}

		public static double VolumeFromRadius(double radius)
		{
			return 4.0 / 3.0 * Math.PI * radius * radius * radius;
		}

		private static void Swap<T>(IList<T> list, int i, int j)
		{
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}

		/// <summary>
		/// Lomuto partition keyed by toCompare: moves the pivot to right, packs smaller keys to the
		/// left and returns the pivot's final index.
		/// </summary>
		private static int Partition<T>(IList<T> list, int left, int right, int pivotIndex, Func<T,float> toCompare)
		{
			var pivotValue = toCompare(list[pivotIndex]);
			Swap(list, pivotIndex, right);
			var storeIndex = left;
			for (var i = left; i < right; i++)
			{
				if (toCompare(list[i]) < pivotValue)
				{
					Swap(list, storeIndex, i);
					storeIndex++;
				}
			}
			Swap(list, right, storeIndex);
			return storeIndex;
		}

		/// <summary>
		/// Returns the nth smallest value in the list
		/// </summary>
		/// <param name="list">List will be modified by this operation</param>
		/// <param name="left">Left index of the list</param>
		/// <param name="right">Right index of the list</param>
		/// <param name="k">nth smallest value to find -> [starts at 1]</param>
		/// <param name="toCompare">Function that returns the value to compare for each element in the list</param>
		/// <returns></returns>
		public static T Select<T>(IList<T> list, int left, int right, int k, Func<T,float> toCompare)
		{
			// Quickselect with the leftmost element as pivot; already sorted input degrades to
			// quadratic time. k is 1-based within [left, right] and must lie in that range, or the
			// range empties and indexing fails.
			while (true)
			{
				var leftIndex = left;
				var pivotIndex = leftIndex;
				var pivotNewIndex = Partition(list, left, right, pivotIndex, toCompare);
				var pivotDist = pivotNewIndex - left + 1;
				if (pivotDist == k)
				{
					return list[pivotNewIndex];
				}
				if (k < pivotDist)
				{
					right = pivotNewIndex - 1;
				}
				else
				{
					// k becomes relative to the new left bound.
					k = k - pivotDist;
					left = pivotNewIndex + 1;
				}
			}
		}

		private static int Partition<T>(IList<T> list, int left, int right, int pivotIndex)
			where T : IComparable<T>
		{
			T pivotValue = list[pivotIndex];
			Swap(list, pivotIndex, right);
			int storeIndex = left;
			for (int i = left; i < right; i++)
			{
				if (list[i].CompareTo(pivotValue) < 0)
				{
					Swap(list, storeIndex, i);
					storeIndex++;
				}
			}
			Swap(list, right, storeIndex);
			return storeIndex;
		}

		/// <summary>
		/// Returns the nth smallest value in the list
		/// </summary>
		/// <param name="list">List will be modified by this operation</param>
		/// <param name="left">Left index of the list</param>
		/// <param name="right">Right index of the list</param>
		/// <param name="k">nth smallest value to find -> [starts at 1]</param>
		/// <returns></returns>
		public static T Select<T>(IList<T> list, int left, int right, int k)
			where T : IComparable<T>
		{
			while (true)
			{
				int leftIndex = left;
				int pivotIndex = leftIndex;
				int pivotNewIndex = Partition(list, left, right, pivotIndex);
				int pivotDist = pivotNewIndex - left + 1;
				if (pivotDist == k)
				{
					return list[pivotNewIndex];
				}
				if (k < pivotDist)
				{
					right = pivotNewIndex - 1;
				}
				else
				{
					k = k - pivotDist;
					left = pivotNewIndex + 1;
				}
			}
		}

		/// <summary>
		/// Returns the nth smallest value in the list
		/// </summary>
		/// <param name="list">List will be modified by this operation</param>
		/// <param name="k">nth smallest value to find -> [starts at 1]</param>
		/// <returns></returns>
		public static T Select<T>(IList<T> list, int k)
			where T : IComparable<T>
		{
			// An empty list or k outside 1..Count leads to out-of-range indexing.
			return Select(list, 0, list.Count - 1, k);
		}

		#region Unsafe Quicksort
		// This is a modified version of the standard quick select appraoch, specialized at unsafe comparding of floats and without IComparables

		private static unsafe void swap(float* left, float* right)
		{
			float tmp = *left;
			*left = *right;
			*right = tmp;
		}

		/// <summary>
		/// Pointer version of Partition; left and right are inclusive bounds.
		/// </summary>
		private static unsafe float* unsafe_partition(float* left, float* right, float* pivotValue)
		{
						
			float pv = *pivotValue;

			swap(pivotValue, right);
			float* storeIndex = left;
			for (float* i = left; i < right; i++)
			{

				if (*i < pv)
				{
					swap(storeIndex, i);
					
					++storeIndex;
				}
			}
			swap(right, storeIndex);
			return storeIndex;
		}

		/// <summary>
		/// right points at the last element, not one past it; the values between left and right are
		/// reordered in place.
		/// </summary>
		public static unsafe float Select(float* left, float* right, int k)
		{
			while (true)
			{
				var pivotIndex = left;
				
				var pivotNewIndex = unsafe_partition(left, right, pivotIndex);
				var pivotDist = (int)(pivotNewIndex - left + 1);
				if (pivotDist == k)
				{
					return *pivotNewIndex;
				}
				if (k < pivotDist)
				{
					right = pivotNewIndex - 1;
				}
				else
				{
					k = k - pivotDist;
					left = pivotNewIndex + 1;
				}
			}
		}
		
		#endregion

		/// <summary>
		/// p must be normalized
		/// </summary>
		/// <param name="primary"></param>
		/// <param name="angleSpacing"></param>
		/// <param name="startLatitude"></param>
		/// <param name="endLatitude"></param>
		/// <returns></returns>
		public static List<Vector3> DivideSpaceIntoAngles(Vector3 primary, double angleSpacing, double startLatitude, double endLatitude)
		{
			return DivideSpaceIntoAngles(primary, angleSpacing, startLatitude, endLatitude, 0, 360);
		}

		public static List<Vector3> DivideSpaceIntoAngles(Vector3 primary, double angleSpacing, double startLatitude,
			double endLatitude, double startLongitude, double endLongitude)
		{
			var angles = new List<Vector3>();

			var dAngle = angleSpacing*(Math.PI/180);
			var startLat = startLatitude*(Math.PI/180);
			var endLat = endLatitude*(Math.PI/180);
			var startLon = startLongitude*(Math.PI/180);
			var endLon = endLongitude*(Math.PI/180);

			var normal = Vector3.GetANormal(primary);

			// Latitude steps include endLat when reached exactly; floating accumulation can drop
			// the last step.
			for (double lat = startLat; lat <= endLat; lat += dAngle)
			{
				var dx = dAngle/2;

				// a^2 + b^2 = c^2
				// a = sin(dx)
				// c = sin(lat)
				// b = sqrt(a^2 +b^2)
				// dAngle = 2*asin(sin(dx)/sin(lat))
				//
				// It appears that asin(x) inputs x : -1 to 1
				// sin(x) of it's opposite
				//
				// For the infinity pole, I want to duplicate the angle back to itself
				// 2*Pi will be used for the angle
				var dLon = Math.Abs(Math.Sin(lat)) < 0.0001 ? 2*Math.PI : 2* Math.Asin(Math.Sin(dx) / Math.Sin(lat));

				for (double lon = startLon; lon < endLon; lon+= dLon )
				{
					var quat = Matrix.RotationAxis(normal, (float)lat) * Matrix.RotationAxis(primary, (float)lon);
					angles.Add(Vector3.TransformNormal(primary, quat));
				}
			}
			
			return angles;
		}

		#region Bit Operations

		/// <summary>
		/// https://graphics.stanford.edu/~seander/bithacks.html
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public static int CountBits(this ulong b)
		{
		   const ulong c55 = 0x5555555555555555UL;
		   const ulong c33 = 0x3333333333333333UL;
		   const ulong c0f = 0x0f0f0f0f0f0f0f0fUL;
		   const ulong c01 = 0x0101010101010101UL;
		   ulong counter = 0;

		   if (b != 0)
			{
				b -= ((b >> 1) & c55);
				b = (b & c33) + ((b >> 2) & c33);
				// Sums per-byte counts into the top byte via the multiply; the shift by 56
				// extracts it.
				counter = (((b + (b >> 4)) & c0f) * c01) >> 56;
			}

			return (int)counter;
		}

		/// <summary>
		/// https://graphics.stanford.edu/~seander/bithacks.html
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public static ulong ReverseBits(this ulong v)
		{
			// swap odd and even bits
			const ulong c1 = 0x5555555555555555UL;
			v = ((v >> 1) & c1) | ((v & c1) << 1);
			// swap consecutive pairs
			const ulong c2 = 0x3333333333333333UL;
			v = ((v >> 2) & c2) | ((v & c2) << 2);
			// swap nibbles ...
			const ulong c3 = 0x0F0F0F0F0F0F0F0FUL;
			v = ((v >> 4) & c3) | ((v & c3) << 4);
			// swap bytes
			const ulong c4 = 0x00FF00FF00FF00FFUL;
			v = ((v >> 8) & c4) | ((v & c4) << 8);
			// swap 2-byte long pairs
			const ulong c5 = 0x0000FFFF0000FFFFUL;
			v = ((v >> 16) & c5) | ((v & c5) << 16);
			// swap 4-byte long pairs
			v = (v >> 32) | (v << 32);
			return v;
		}

		/// <summary>
		/// https://graphics.stanford.edu/~seander/bithacks.html
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public static ulong ExpandBits(byte b)
		{
			// Keep them as the desired value
			byte c0 = (byte)(b & 1U);
			// Bit 0 is masked out before the multiply and OR'ed back afterwards, since the
			// multiply's bit spreading only places bits 1 to 7 correctly.
			b &= 0xFE;

			// Example: b = 0x02 spreads to 0x0100, bit 1 to byte 1.
			ulong x = b*0x2040810204081UL;

			return (x & 0x0101010101010101UL) | c0;
		}

		public static byte CollapseBits(ulong ul)
		{
			// Inverse of ExpandBits: gathers bit 0 of each byte into the top byte.
			ul *= 0x0102040810204080UL;
			return (byte) (ul >> 56);
		}

		public static ulong ExpandBy2(uint ui)
		{
			// Spreads each of the 32 bits to even positions, so bit i lands at 2i; ExpandBy2Slow
			// gives the same result bit by bit.
			ulong x = ui;
	
			x = (x | (x << 16)) & 0x0000FFFF0000FFFF;
			x = (x | (x << 8)) & 0x00FF00FF00FF00FF;
			x = (x | (x << 4)) & 0x0F0F0F0F0F0F0F0F;
			x = (x | (x << 2)) & 0x3333333333333333;
			x = (x | (x << 1)) & 0x5555555555555555;

			return x;
		}

		public static ulong ExpandBy2Slow(uint ui)
		{
			ulong x = 0;
			for (var i = 0; i < 32; i++ )
			{
				// 1<<i is an int; at i = 31 it is negative, but the widening to uint keeps the
				// same bit.
				if ((ui & (1<<i)) != 0)
				{
					x |= (1UL<<(2*i));
				}
			}

			return x;
		}

		public static uint CollapseBy2(ulong ul)
		{
			ulong x = ul;
			// Odd input bits are ignored; only even positions are gathered back into 32 bits.
			x = (x & 0x1111111111111111) | ((x >> 1) & 0x2222222222222222);
			x = (x & 0x0303030303030303) | ((x >> 2) & 0x0C0C0C0C0C0C0C0C);
			x = (x & 0x000F000F000F000F) | ((x >> 4) & 0x00F000F000F000F0);
			x = (x & 0x000000FF000000FF) | ((x >> 8) & 0x0000FF000000FF00);
			x = (x & 0x000000000000FFFF) | ((x >> 16) & 0x00000000FFFF0000);

			return (uint)x;
		}

		public static uint CollapseBy2Slow(ulong ul)
		{
			uint x = 0;
			for (var i = 0; i < 32; i++)
			{
				if ((ul & (1UL<<(2*i))) != 0)
				{
					x |= (uint)(1 << i);
				}
			}

			return x;
		}

		/// <summary>
		/// Transposes a 64x64 bit matrix stored as 64 ulongs in place; pBits must point to 64
		/// values.
		/// </summary>
		public static unsafe void Transpose64(ulong* pBits)
		{
			ulong[] masks =
			{
				0x5555555555555555UL, 0x3333333333333333UL, 0x0F0F0F0F0F0F0F0FUL,
				0x00FF00FF00FF00FFUL, 0x0000FFFF0000FFFFUL, 0x00000000FFFFFFFFUL
			};
			for ( int j = 0; j < 6; j++)
			{
				int k = 1 << j;
				ulong m = masks[j];

				for (var i = 0; i < 64; i += k * 2)
				{
					for (var l = 0; l < k; l++)
					{
						ulong* a = pBits + i + l;
						ulong* b = a + k;

						// Exchange the masked bit groups of a and b
						ulong t = (*a >> k) & m;
						*a = (*a & m) | ((*b & m) << k);
						*b = (*b & ~m) | t;
					}
				}
			}
		}

		#endregion

		#region Sorting optimized for unit testing, not processing

		/// <summary>
		/// Find the standard dev of a set of numbers. Answer in double.
		/// </summary>
		public static double StDev(this IEnumerable<double> list)
		{
			double avg = list.Average();
			return StDev(list, avg);
		}

		public static double StDev(this IEnumerable<double> list, double avg)
		{
			// Population standard deviation (divides by n, not n-1); Average throws on an empty
			// sequence.
			return Math.Sqrt(list.Average(v => Math.Pow(v - avg, 2)));
		}

		public static double Skew(this IEnumerable<double> list)
		{
			double avg = list.Average();
			double stdev = list.StDev(avg);

			return Skew(list, avg, stdev);
		}

		public static double Skew(this IEnumerable<double> list, double avg, double stdev)
		{
			// Avoids dividing by zero when all values are equal.
			if (stdev == 0) return 0;

			return list.Average(v => Math.Pow((v - avg)/stdev, 3));
		}

		public static T MaxElement<T>(this IEnumerable<T> list, Func<T, double> calculateCost)
		{
			// Count() and First() enumerate the sequence again, so lazy sources run more than
			// once; ties keep the first element.
			if (list.Count() == 0)
				return default(T);

			var maxElem = list.First();
			var max = calculateCost(maxElem);
			foreach (var elem in list)
			{
				var curVal = calculateCost(elem);
				if (curVal <= max) continue;
				maxElem = elem;
				max = curVal;
			}
			return maxElem;
		}

		public static T MaxElement<T, U>(this IEnumerable<T> list, Func<T, U> calculateCost)
			where U : IComparable<U>
		{
			if (list.Count() == 0)
				return default(T);

			var maxElem = list.First();
			var max = calculateCost(maxElem);
			foreach (var elem in list)
			{
				var curVal = calculateCost(elem);
				if (curVal.CompareTo(max) <= 0) continue;
				maxElem = elem;
				max = curVal;
			}
			return maxElem;
		}

		public static T MinElement<T>(this IEnumerable<T> list, Func<T, double> calculateCost)
		{
			if (list.Count() == 0)
				return default(T);

			var minElem = list.First();
			var min = calculateCost(minElem);
			foreach (var elem in list)
			{
				var curVal = calculateCost(elem);
				if (curVal >= min) continue;
				minElem = elem;
				min = curVal;
			}
			return minElem;
		}

		public static T MinElement<T, U>(this IEnumerable<T> list, Func<T, U> calculateCost)
			where U : IComparable<U>
		{
			if (list.Count() == 0)
				return default(T);

			var minElem = list.First();
			var min = calculateCost(minElem);
			foreach (var elem in list)
			{
				var curVal = calculateCost(elem);
				if (curVal.CompareTo(min) >= 0) continue;
				minElem = elem;
				min = curVal;
			}
			return minElem;
		}

		public static int MaxIndex<T>(this IEnumerable<T> list, Func<T, double> calculateCost)
		{
			// Returns 0 for an empty list too, which cannot be told apart from index 0; NaN costs
			// are never selected.
			if (list.Count() == 0)
				return 0;

			var max = double.MinValue;
			var maxIndex = 0;

			int index = 0;
			foreach (var elem in list)
			{
				var curVal = calculateCost(elem);
				if (curVal > max)
				{
					maxIndex = index;
					max = curVal;
				}
				++index;
			}
			return maxIndex;
		}

		public static int MinIndex<T>(this IEnumerable<T> list, Func<T, double> calculateCost)
		{
			if (list.Count() == 0)
				return 0;

			var min = double.MaxValue;
			var minIndex = 0;

			int index = 0;
			foreach (var elem in list)
			{
				var curVal = calculateCost(elem);
				if (curVal < min)
				{
					minIndex = index;
					min = curVal;
				}

				++index;
			}
			return minIndex;
		}

		#endregion

		public static string FormatMemory(long bytes)
		{
			double multiplier = 1;
			string lbl = "B";
			const double inK = 1000;
			const double inM = 1000000;
			const double inG = 1000000000;

			// Decimal units (1000), not 1024. Example: 1,500,000 gives "1.5 MB"; exactly 1000
			// stays "1000 B".
			if (bytes > inG) { multiplier = inG; lbl = "GB"; }
			else if (bytes > inM) { multiplier = inM; lbl = "MB"; }
			else if (bytes > inK) { multiplier = inK; lbl = "KB"; }
			else return string.Format("{0} B", bytes);

			return string.Format("{0:F1} {1}", (bytes / multiplier), lbl);
		}

		/// <summary>
		/// Clamps the value between 0.0 and 1.0. 
		/// </summary>
		public static double Clamp01(double frac)
		{
			frac = Math.Min(1, frac);
			frac = Math.Max(0, frac);
			return frac;
		}


		#region Image Transforms

		public static Tuple<float, float> ComputeSlopeIntercept(float x0, float x1, float y0 = 0f, float y1 = 1f)
		{
			// Maps x0 to y0 and x1 to y1; x0 == x1 divides by zero and gives infinity or NaN.
			var slope = (y1 - y0)/(x1 - x0);
			var intercept = (y0 - slope*x0);
			return Tuple.Create(slope, intercept);
		}

		public static float ReverseRescaleSlopeIntercept(double slope, double intercept, float y)
		{
			return (float)((y - intercept) / slope);
		}

		#endregion


		#region String Conversions
		public static float[] StringToFloats(string str)
		{
			// float.Parse uses the current culture, so decimal separators follow the machine's
			// locale; repeated spaces produce empty parts that fail to parse.
			return str.Split(' ').Select(s => float.Parse(s.Trim())).ToArray();
		}

		public static int[] StringToInts(string str)
		{
			return str.Split(' ').Select(s => int.Parse(s.Trim())).ToArray();
		}

		public static string IntsToString(params int[] args)
		{
			return string.Join(" ", args);
		}

		public static string FloatsToString(params float[] args)
		{
			return string.Join(" ", args);
		}
		#endregion

		#region Continuous Voxel Line
		// This function took a very long time to get right, but it generates a list of
		// voxels that form a quasi-continuous line between points a and b, where if
		// two voxels in the result set are adjacent, they are a 6-neighbor or a
		// 26-neighbor of each other. This is accomplished by stepping fractional amounts
		// along the line and then and snapping each result back onto the discrete
		// integer grid. Do to weirdness with really long fractional steps, there are
		// cases where you bypass directly through a 0-neighbor, or even make unsyceamtical
		// ordered pairs as a result. This however, returns a pretty nice and consistent
		// list of 26-neighboring voxels.
		public static IEnumerable<Vector3s> MakeContinuousLine(Vector3s a, Vector3s b)
		{
			yield return a;

			var cur = a;
			var diff = b - a;

			// This is the largest number between the absolute values of the directions of diff
			var largest = Math.Max(Math.Abs(diff.X), Math.Max(Math.Abs(diff.Y), Math.Abs(diff.Z)));
			// Equal a and b give largest 0 here, but the loop is never entered because cur is
			// already a neighbor of b.
			var dirStep = (Vector3)diff / largest;
			int step = 0;
			while (cur.IsNeighbor26(b) == false)
			{
				++step;
				// Adding 0.5 then truncating toward zero rounds positive coordinates; for negative
				// values it does not round symmetrically.
				cur = new Vector3s((short)(a.X + .5f + step * dirStep.X),
					(short)(a.Y + .5f + step * dirStep.Y),
					(short)(a.Z + .5f + step * dirStep.Z));
				yield return cur;
			}
			// b is appended only if the stepping did not land on it.
			if (cur != b)
			{
				yield return b;
			}
		}
		#endregion

		/// <summary>
		/// Computes the score of similarity between 2 strings: a lower value means the strings are more similar.
		/// </summary>
		/// <param name="a"> first string </param>
		/// <param name="b"> second string </param>
		/// <param name="caseSensitive"> false - case insensitive comparison </param>
		/// <returns></returns>
		public static int CalcLevenshteinDistance(string a, string b, bool caseSensitive = false) // The scale can be measured by the length of the string
		{
			int resultValue = 0;
			if ((null == a) || (null == b))
			{
				throw new ArgumentNullException();
			}
			
			// The null checks above make IsNullOrEmpty here an empty-string test; the distance to
			// an empty string is the other string's length.
			if (string.IsNullOrEmpty(a))
			{
				resultValue = b.Length;
			}
			else if (string.IsNullOrEmpty(b))
			{
				resultValue = a.Length;
			}
			else
			{
				if (!caseSensitive)
				{
					// ToLower depends on the current culture.
					a = a.ToLower();
					b = b.ToLower();
				}

				int lengthA = a.Length;
				int lengthB = b.Length;
				var distanceMatrix = new int[lengthA + 1, lengthB + 1];

				// base cases
				for (int i = 0; i <= lengthA; distanceMatrix[i, 0] = i++) ;
				for (int j = 0; j <= lengthB; distanceMatrix[0, j] = j++) ;
				
				// calculate
				for (int i = 1; i <= lengthA; i++)
				{
					for (int j = 1; j <= lengthB; j++)
					{
						int cost = (b[j - 1] == a[i - 1]) ? 0 : 1;
						// Minimum of deletion, insertion and substitution (cost 0 on a match).
						distanceMatrix[i, j] = Math.Min(Math.Min(distanceMatrix[i - 1, j] + 1, distanceMatrix[i, j - 1] + 1), distanceMatrix[i - 1, j - 1] + cost);
					}
				}
				// the main calculation part is done
				
				resultValue = distanceMatrix[lengthA, lengthB]; // end of calculation
			}

			return resultValue;
		}

		public static bool IsNullOrEmpty<T>(this IEnumerable<T> list)
		{
			return list == null || !list.Any();
		}
	}
}
