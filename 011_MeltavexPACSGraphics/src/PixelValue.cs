/*
 * Holds one color as four float channels, normally in the range 0 to 1, and converts it to and
 * from bytes, 16-bit integers, packed ARGB ints, HSV, Vector4 and raw pixel streams. Each static
 * SetX method fills an out PixelValue, and its matching FromX method wraps that call, so both
 * forms share one conversion. Write and the single-pixel FromStream encode and decode one pixel
 * per PixelType with the same little-endian byte layouts for the types both handle. The
 * pointer-based FromStream and ToStream instead move runs of single-channel floats: reading keeps
 * only the red channel, and writing copies the value into every color channel. ToHSVA and FromHSVA
 * back GetAlteredColor, and XML serialization goes only through the rgba string attribute.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// A generic pixel value using floats. Used to 
    /// ensure a standardized way of handling pixels.
    /// </summary>
    public struct PixelValue : IEquatableAlmost<PixelValue>
    {
        /// <summary>
        /// The red component.
        /// </summary>
        [XmlIgnore]
        public float R;
        /// <summary>
        /// The green component.
        /// </summary>
        [XmlIgnore]
        public float G;
        /// <summary>
        /// The blue component.
        /// </summary>
        [XmlIgnore]
        public float B;
        /// <summary>
        /// The alpha component.
        /// </summary>
        [XmlIgnore]
        public float A;

        /// <summary>
        /// The four channel fields are XmlIgnore, so this string is the only part the XML
        /// serializer writes or reads, in the order R, G, B, A.
        /// </summary>
        [XmlAttribute("rgba")]
        public string SerializedValue
        {
            get { return Util.FloatsToString(new float[] { R, G, B, A }); }
            set
            {
                // The parsed array must hold at least four values, since indexes 0 to 3 are read
                // directly; a shorter array throws before any channel is assigned.
                float[] f = Util.StringToFloats(value);
                this.R = f[0];
                this.G = f[1];
                this.B = f[2];
                this.A = f[3];
            }
        }

        #region Standard Values

        /// <summary>
        /// Each standard color is built anew by FromFloat on every read. All are opaque except
        /// Transparent, whose channels are all zero, the same as default(PixelValue).
        /// </summary>
        public static PixelValue Black
        {
            get { return FromFloat(0, 0, 0, 1); }
        }

        public static PixelValue White
        {
            get { return FromFloat(1, 1, 1, 1); }
        }

        public static PixelValue Red
        {
            get { return FromFloat(1, 0, 0, 1); }
        }

        public static PixelValue Green
        {
            get { return FromFloat(0, 1, 0, 1); }
        }

        public static PixelValue Blue
        {
            get { return FromFloat(0, 0, 1, 1); }
        }

        public static PixelValue Cyan
        {
            get { return FromFloat(0, 1, 1, 1); }
        }

        public static PixelValue Magenta
        {
            get { return FromFloat(1, 0, 1, 1); }
        }

        public static PixelValue Yellow
        {
            get { return FromFloat(1, 1, 0, 1); }
        }

        public static PixelValue Gray
        {
            get { return FromFloat(0.5f, 0.5f, 0.5f, 1.0f); }
        }

        public static PixelValue Transparent
        {
            get { return FromFloat(0, 0, 0, 0); }
        }
        #endregion

        #region Conversions

        /// <summary>
        /// Every SetX method must assign all four fields, because p is an out parameter and the
        /// compiler rejects a method that leaves one unset.
        /// </summary>
        public static PixelValue FromFloat(float r, float g, float b, float a)
        {
            PixelValue p = new PixelValue();
            SetFloat(r, g, b, a, out p);
            return p;
        }

        public static void SetFloat(float r, float g, float b, float a, out PixelValue p)
        {
            p.R = r;
            p.G = g;
            p.B = b;
            p.A = a;
        }

        /// <summary>
        /// The three-channel overload fixes alpha at 1, so the result is always opaque.
        /// </summary>
        public static PixelValue FromFloat(float r, float g, float b)
        {
            PixelValue p = new PixelValue();
            SetFloat(r, g, b, out  p);
            return p;
        }

        public static void SetFloat(float r, float g, float b, out PixelValue p)
        {
            p.R = r;
            p.G = g;
            p.B = b;
            p.A = 1;
        }

        /// <summary>
        /// A single intensity becomes an opaque gray: FromFloat(0.25f) gives (0.25, 0.25, 0.25, 1).
        /// </summary>
        public static PixelValue FromFloat(float i)
        {
            PixelValue p = new PixelValue();
            SetFloat(i, out p);
            return p;
        }

        public static void SetFloat(float i, out PixelValue p)
        {
            p.R = i;
            p.G = i;
            p.B = i;
            p.A = 1;
        }

        /// <summary>
        /// Cheaper the PixelValue constructor
        /// </summary>
        public static PixelValue FromVector4(Vector4 rgba)
        {
            // Sets the fields straight from X, Y, Z and W, which gives the same result as the
            // explicit Vector4 cast.
            return new PixelValue()
            {
                R = rgba.X,
                G = rgba.Y,
                B = rgba.Z,
                A = rgba.W
            };
        }

        public static PixelValue FromByte(byte r, byte g, byte b, byte a)
        {
            PixelValue p = new PixelValue();
            SetByte(r, g, b, a, out p);
            return p;
        }

        /// <param name="a">alpha of 0 is transparent, 255 is opaque</param>
        public static void SetByte(byte r, byte g, byte b, byte a, out PixelValue p)
        {
            // Divides by 255, so 255 maps to exactly 1.0 and 128 maps to about 0.502. Bytes can't
            // exceed 255, so the result always stays within 0 to 1.
            float k = 255;
            p.R = r / k;
            p.G = g / k;
            p.B = b / k;
            p.A = a / k;
        }

        public static PixelValue FromByte(byte i)
        {
            PixelValue p = new PixelValue();
            SetByte(i, out p);
            return p;
        }

        public static void SetByte(byte i, out PixelValue p)
        {
            // The gray form of SetByte: one byte drives R, G and B, and alpha is set to opaque.
            float f = i / 255f;
            p.R = f;
            p.G = f;
            p.B = f;
            p.A = 1;
        }

        public static PixelValue FromShort(short i)
        {
            PixelValue p = new PixelValue();
            SetShort(i, out p);
            return p;
        }

        public static void SetShort(short i, out PixelValue p)
        {
            // Shifts the signed range up to start at zero before scaling: -32768 gives 0, 0 gives
            // about 0.5000076, and 32767 gives 1.
            float v = (i - (-32768)) / 65535f;
            p.R = v;
            p.G = v;
            p.B = v;
            p.A = 1;
        }

        public static PixelValue FromUShort(UInt16 i)
        {
            PixelValue p = new PixelValue();
            SetUShort(i, out p);
            return p;
        }

        public static void SetUShort(UInt16 i, out PixelValue p)
        {
            // 0 gives 0 and 65535 gives exactly 1.
            float v = i / 65535f;
            p.R = v;
            p.G = v;
            p.B = v;
            p.A = 1;
        }

        public static PixelValue FromArgb(int color)
        {
            // No initializer is needed here, because SetArgb assigns every field through its out
            // parameter.
            PixelValue p;
            SetArgb(color, out p);
            return p;
        }

        public static void SetArgb(int color, out PixelValue p)
        {
            // Each byte is pulled out by shift and mask. Example: 0xFF804000 gives A = 1, R =
            // 128/255 ≈ 0.502, G = 64/255 ≈ 0.251 and B = 0. Masking with 0xFF makes the sign
            // extension from shifting a negative int harmless.
            float x = 255f;
            p.A = ((color >> 24) & 0xFF) / x;
            p.R = ((color >> 16) & 0xFF) / x;
            p.G = ((color >> 8) & 0xFF) / x;
            p.B = (color & 0xFF) / x;
        }

        /// <summary>
        /// H: 0 - 360, S: 0 - 1, V: 0 - 1
        /// </summary>
        public static Vector4 ToHSVA(PixelValue color)
        {
            double min;
            double max;
            double delta;
            
            // Alpha isn't part of the HSV math and is carried through unchanged into W.
            double r = color.R;
            double g = color.G;
            double b = color.B;

            min = Math.Min(Math.Min(r, g), b);
            max = Math.Max(Math.Max(r, g), b);
            double H, S;
            double V = max;
            delta = max - min;
            // Black (max 0) and any gray (delta 0) have no defined hue, so both hue and saturation
            // are set to 0. Value still keeps the gray level.
            if (max == 0 || delta == 0)
            {
                S = 0;
                H = 0;
            }
            else
            {
                S = delta / max;
                // Picks the sector by the largest channel, then offsets the hue within it by the
                // other two. Red (1,0,0) gives 0. Blue (0,0,1) gives 4, or 240 degrees. Magenta
                // (1,0,1) matches r first and gives -1, which becomes -60 and then 300.
                if (r == max)
                {
                    H = ((g - b) / delta);
                }
                else if (g == max)
                {
                    H = 2 + ((b - r) / delta);
                }
                else
                {
                    H = 4 + ((r - g) / delta);
                }
            }
            H *= 60;
            // Only the red branch can go negative, and only down to -60 degrees, so one addition
            // of 360 is enough to bring the hue into 0 to 360.
            if (H < 0) H += 360;
            return new Vector4((float)H, (float)S, (float)V, color.A);
        }

        /// <summary>
        /// H: 0 - 360, S: 0 - 1, V: 0 - 1
        /// </summary>
        public static PixelValue FromHSVA(Vector4 hsva)
        {
            // C# % keeps the sign of the dividend, so a negative hue needs one more wrap: -90 %
            // 360 is -90, which becomes 270.
            double h = (hsva.X % 360);
            if (h < 0) h += 360;
            double s = hsva.Y;
            double v = hsva.Z;
            double r = 0;
            double g = 0;
            double b = 0;
            // With zero saturation the hue has no effect, and every channel equals the value.
            if (s == 0)
            {
                r = v;
                g = v;
                b = v;
            }
            else
            {
                // z gives the 60-degree sector as its integer part i (0 to 5) and the position
                // inside that sector as f. c, d and e are the lowest, falling and rising channel
                // levels. Example: h = 30, s = 1, v = 1 gives i = 0, f = 0.5, c = 0 and e = 0.5,
                // so case 0 yields (1, 0.5, 0).
                double z = h / 60;
                int i = (int)Math.Floor(z);
                double f = z - i;
                double c = v * (1 - s);
                double d = v * (1 - s * f);
                double e = v * (1 - s * (1 - f));
                // Each case places v, c and d or e into the channel order for its sector. For
                // example, h = 120 gives i = 2 and f = 0, which yields (0, 1, 0).
                switch (i)
                {
                    case 0:
                        r = v;
                        g = e;
                        b = c;
                        break;
                    case 1:
                        r = d;
                        g = v;
                        b = c;
                        break;
                    case 2:
                        r = c;
                        g = v;
                        b = e;
                        break;
                    case 3:
                        r = c;
                        g = d;
                        b = v;
                        break;
                    case 4:
                        r = e;
                        g = c;
                        b = v;
                        break;
                    case 5:
                        r = v;
                        g = c;
                        b = d;
                        break;
                }
            }
            // Alpha passes through untouched. Saturation and value aren't clamped before they are
            // used.
            return FromFloat((float)r, (float)g, (float)b, hsva.W);
        }
        #endregion

        /// <summary>
        /// Returns a new PixelValue based on these HSV modifications.
        /// </summary>
        public PixelValue GetAlteredColor(float hueRotateDegrees, float saturationScale, float valueScale, float alphaScale)
        {
            // Works in HSV space. Hue is rotated by adding (and wrapped later by FromHSVA), while
            // the other three are scaled. Example: pure red with hueRotateDegrees 120 and all
            // scales at 1 becomes pure green. Scaling saturation by 0 gives a gray of the same
            // value.
            Vector4 hsva = ToHSVA(this);
            hsva.X += hueRotateDegrees;
            hsva.Y *= saturationScale;
            hsva.Z *= valueScale;
            hsva.W *= alphaScale;
            return FromHSVA(hsva);
        }

        public Vector4 ToVector4()
        {
            return (Vector4)this;
        }

        public int ToArgb()
        {
            // Packs in the same A, R, G, B order that SetArgb unpacks. With A = 1 the top byte is
            // 0xFF, so every opaque color gives a negative int.
            return ToByte(this.A) << 24 | ToByte(this.R) << 16 | ToByte(this.G) << 8 | ToByte(this.B);
        }

        #region Clamping

        public static byte ToByte(float f)
        {
            // The cast truncates instead of rounding: 0.5 gives 127.5, which becomes 127, while
            // 1.0 gives 255.
            return (byte)(f * 0xFF);
        }

        public static UInt16 ToUshort(float f)
        {
            // Also truncates: 0.5 gives 32767.
            return (UInt16)(f * 0xFFFF);
        }

        public static Int16 ToShort(float f)
        {
            // Centers the 0 to 1 range on zero before scaling. 0.5 gives 0, 1 gives 32767 after
            // truncating 32767.5, and 0 gives -32767.
            return (Int16)((f - 0.5f) * 0xFFFF);
        }

        #endregion

        #region Equality

        public static bool operator !=(PixelValue left, PixelValue right)
        {
            return !(left == right);
        }

        public static bool operator ==(PixelValue left, PixelValue right)
        {
            // Compares all four channels for exact float equality. Use EqualsAlmost when values
            // come from arithmetic or lossy conversions.
            return left.A == right.A && left.B == right.B &&
                left.G == right.G && left.R == right.R;
        }

        public override bool Equals(object obj)
        {
            // A null, a boxed value of another type, or anything else that isn't a PixelValue
            // returns false before the unboxing cast.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            return (PixelValue)obj == this;
        }

        public override int GetHashCode()
        {
            // The hash comes from the same four channels that == compares, so values that are
            // equal under == produce equal hashes.
            return ((Vector4)this).GetHashCode();
        }

        #endregion

        #region Casting

        /// <summary>
        /// Cheaper than using the PixelValue constructor
        /// </summary>
        public static explicit operator PixelValue(Vector4 vector)
        {
            // Goes through FromFloat, which maps X, Y, Z and W to R, G, B and A.
            return FromFloat(vector.X, vector.Y, vector.Z, vector.W);
        }

        public static explicit operator Vector4(PixelValue pixel)
        {
            return new Vector4(pixel.R, pixel.G, pixel.B, pixel.A);
        }

        #endregion

        #region IO

        /// <summary>
        /// Write this color to the given buffer
        /// </summary>
        public void Write(PixelType pixelType, byte[] buffer, int offset)
        {
            // The caller must leave room at offset for the type's size: 1 byte for UnsignedByte, 2
            // for the short types, 3 for RGB, 4 for ARGB, 8 for ABGR16 and ABGR16F, and 16 for
            // ABGR32F. The single-channel types write only R.
            switch (pixelType)
            {
                case PixelType.UnsignedByte:
                    buffer[offset] = PixelValue.ToByte(R);
                    break;
                case PixelType.UnsignedShort:
                    ushort us = PixelValue.ToUshort(R);
                    // Low byte first, which is the little-endian order that FromStream reads back.
                    buffer[offset] = (byte)(us & 0xFF);
                    buffer[offset + 1] = (byte)(us >> 8);
                    break;
                case PixelType.SignedShort:
                    short s = PixelValue.ToShort(R);
                    buffer[offset] = (byte)(s & 0xFF);
                    // The arithmetic shift of a negative short still leaves the high byte correct
                    // after the cast to byte.
                    buffer[offset + 1] = (byte)(s >> 8);
                    break;
                case PixelType.RGB:
                    // The byte order is B, G, R (then A for ARGB), the reverse of the names. Both
                    // FromStream overloads read in this order.
                    buffer[offset] = PixelValue.ToByte(this.B);
                    buffer[offset + 1] = PixelValue.ToByte(this.G);
                    buffer[offset + 2] = PixelValue.ToByte(this.R);
                    break;
                case PixelType.ARGB:
                    buffer[offset] = PixelValue.ToByte(this.B);
                    buffer[offset + 1] = PixelValue.ToByte(this.G);
                    buffer[offset + 2] = PixelValue.ToByte(this.R);
                    buffer[offset + 3] = PixelValue.ToByte(this.A);
                    break;
                case PixelType.ABGR16:
                    UInt16 ur = PixelValue.ToUshort(R);
                    UInt16 ug = PixelValue.ToUshort(G);
                    UInt16 ub = PixelValue.ToUshort(B);
                    UInt16 ua = PixelValue.ToUshort(A);
                    // Each 16-bit channel is stored low byte first, in R, G, B, A order.
                    buffer[offset] = (byte)(ur & 0xFF);
                    buffer[offset + 1] = (byte)(ur >> 8);
                    buffer[offset + 2] = (byte)(ug & 0xFF);
                    buffer[offset + 3] = (byte)(ug >> 8);
                    buffer[offset + 4] = (byte)(ub & 0xFF);
                    buffer[offset + 5] = (byte)(ub >> 8);
                    buffer[offset + 6] = (byte)(ua & 0xFF);
                    buffer[offset + 7] = (byte)(ua >> 8);
                    break;
                case PixelType.ABGR16F:
                    // Each channel becomes a 2-byte half-precision value. BitConverter uses the
                    // machine's byte order, as it does for the 4-byte floats below.
                    Array.Copy(BitConverter.GetBytes(Util.FloatToHalf(R)), 0, buffer, offset, 2);
                    Array.Copy(BitConverter.GetBytes(Util.FloatToHalf(G)), 0, buffer, offset + 2, 2);
                    Array.Copy(BitConverter.GetBytes(Util.FloatToHalf(B)), 0, buffer, offset + 4, 2);
                    Array.Copy(BitConverter.GetBytes(Util.FloatToHalf(A)), 0, buffer, offset + 6, 2);
                    break;
                case PixelType.ABGR32F:
                    Array.Copy(BitConverter.GetBytes(R), 0, buffer, offset, 4);
                    Array.Copy(BitConverter.GetBytes(G), 0, buffer, offset + 4, 4);
                    Array.Copy(BitConverter.GetBytes(B), 0, buffer, offset + 8, 4);
                    Array.Copy(BitConverter.GetBytes(A), 0, buffer, offset + 12, 4);
                    break;
            }
        }

        /// <summary>
        /// length counts pixels, and dest must have room for that many floats. Exactly one float is
        /// stored per pixel: the red channel under the layouts Write uses, while the other channels
        /// in the stream are read only to move past them.
        /// </summary>
        public unsafe static void FromStream(PixelType pixelType, Stream s, int length, float* dest)
        {
            switch (pixelType)
            {
                case PixelType.UnsignedByte:
                    while (length > 0)
                    {
                        *dest = ((byte)s.ReadByte()) / 255f;
                        dest++;
                        length--;
                    }
                    break;
                case PixelType.UnsignedShort:
                case PixelType.A8L8:
                    // The unsigned 16-bit samples are read in one block, then rebuilt pair by pair
                    // from the buffer.
                    byte[] vs = new byte[length * 2];
                    s.Read(vs, 0, length * 2);
                    int di = 0;
                    const float uscale = 0xFFFF;
                    ushort uv = 0;
                    while (length > 0)
                    {
                        // Little-endian rebuild: the bytes 0x34 and 0x12 give 0x1234, which is
                        // 4660, stored as 4660/65535 ≈ 0.0711.
                        uv = vs[di++];
                        uv |= (ushort)(vs[di++] << 8);
                        *dest = uv / uscale;
                        dest++;
                        length--;
                    }
                    break;
                case PixelType.SignedShort:
                    while (length > 0)
                    {
                        *dest = ((short)((s.ReadByte()) | (s.ReadByte() << 8))) / 65535f + 0.5f;
                        dest++;
                        length--;
                    }
                    break;
                case PixelType.ARGB:
                    int a, r, g, b;
                    const float ac = 255f;
                    while (length > 0)
                    {
                        // Bytes arrive as B, G, R, A. All four are read so the stream stays
                        // aligned on pixel boundaries, but only r is stored.
                        b = s.ReadByte();
                        g = s.ReadByte();
                        r = s.ReadByte();
                        a = s.ReadByte();
                        *dest = ((byte)r) / ac;
                        dest++;
                        length--;
                    }
                    break;
                case PixelType.RGB:
                    const float c = 255f;
                    while (length > 0)
                    {
                        // The first two bytes are blue and green, and they are skipped. The third
                        // byte, red, is the one kept.
                        s.ReadByte();
                        s.ReadByte();
                        *dest = ((byte)s.ReadByte()) / c;
                        dest++;
                        length--;
                    }
                    break;
                case PixelType.ABGR16:
                    while (length > 0)
                    {
                        *dest = ((s.ReadByte()) | (s.ReadByte() << 8)) / 65535f;
                        int ig = ((s.ReadByte()) | (s.ReadByte() << 8)) / 65535;
                        int ib = ((s.ReadByte()) | (s.ReadByte() << 8)) / 65535;
                        int ia = ((s.ReadByte()) | (s.ReadByte() << 8)) / 65535;
                        dest++;
                        length--;
                    }
                    break;
                case PixelType.ABGR10:
                    while (length > 0)
                    {
                        const float dc = 1023f;
                        const float dd = 3f; // Otherwise the only values should be integral.

                        // A little-endian 32-bit word holds R in bits 0 to 9, G in 10 to 19, B in
                        // 20 to 29 and a 2-bit alpha in bits 30 and 31. The 10-bit channels divide
                        // by 1023, so 1023 maps to 1.
                        int value = (s.ReadByte()) | (s.ReadByte() << 8) | (s.ReadByte() << 16) | (s.ReadByte() << 24);
                        int a10 = (value >> 30) & 0x3;
                        int b10 = (value >> 20) & 0x3FF;
                        int g10 = (value >> 10) & 0x3FF;
                        int r10 = (value) & 0x3FF;

                        float af = a10 / dd;
                        float bf = b10 / dc;
                        float gf = g10 / dc;
                        float rf = r10 / dc;

                        *dest = rf;
                        dest++;
                        length--;
                    }
                    break;
                case PixelType.ABGR32F:
                    byte[] buffer = new byte[16];
                    while (length > 0)
                    {
                        // Each pixel is 16 bytes. The float at offset 0 is the first channel Write
                        // stores (R), and that is the one kept.
                        s.Read(buffer, 0, 16);
                        float af = BitConverter.ToSingle(buffer, 0);
                        float bf = BitConverter.ToSingle(buffer, 4);
                        float gf = BitConverter.ToSingle(buffer, 8);
                        float rf = BitConverter.ToSingle(buffer, 12);
                        *dest = af;
                        dest++;
                        length--;
                    }
                    break;
                case PixelType.ABGR16F:
                    while (length > 0)
                    {
                        // Four halves are read per pixel, and the first one, which Write stores as
                        // R, is kept.
                        float af = Util.HalfToFloat((ushort)((s.ReadByte()) | (s.ReadByte() << 8)));
                        float bf = Util.HalfToFloat((ushort)((s.ReadByte()) | (s.ReadByte() << 8)));
                        float gf = Util.HalfToFloat((ushort)((s.ReadByte()) | (s.ReadByte() << 8)));
                        float rf = Util.HalfToFloat((ushort)((s.ReadByte()) | (s.ReadByte() << 8)));
                        *dest = af;
                        dest++;
                        length--;
                    }
                    break;
                default:
                    throw new Exception("Unable to read pixel type: " + pixelType.ToString());
            }
        }

        /// <summary>
        /// The inverse of the pointer FromStream: each source float is a gray level that is written
        /// into every color channel, with alpha fixed at fully opaque for the formats that have
        /// one. length counts pixels.
        /// </summary>
        public unsafe static void ToStream(PixelType pixelType, Stream s, int length, float* src)
        {
            // BinaryWriter writes its multi-byte integers and floats little-endian, matching the
            // order the readers expect.
            BinaryWriter bw = new BinaryWriter(s);
            switch (pixelType)
            {
                case PixelType.UnsignedByte:
                    while (length > 0)
                    {
                        // Scales by 255 and truncates, so 1.0 gives 255 and 0.5 gives 127.
                        bw.Write((byte)(255f * (*src)));
                        src++;
                        length--;
                    }
                    break;
                case PixelType.UnsignedShort:
                case PixelType.A8L8:
                    while (length > 0)
                    {
                        const float c = 65535f;
                        bw.Write((ushort)(c * (*src)));
                        src++;
                        length--;
                    }
                    break;
                case PixelType.SignedShort:
                    while (length > 0)
                    {
                        const float c = 65535f;
                        // Subtracting 0.5 first centers the range, so 0.5 is written as 0 and 1.0
                        // as 32767.
                        bw.Write((Int16)(c * (*src - 0.5f)));
                        src++;
                        length--;
                    }
                    break;
                case PixelType.ARGB:
                    while (length > 0)
                    {
                        // The gray byte fills the B, G and R positions, and the fourth byte is 255
                        // for an opaque alpha.
                        byte b = (byte)(255f * (*src));
                        bw.Write(b);
                        bw.Write(b);
                        bw.Write(b);
                        bw.Write((byte)255);
                        src++;
                        length--;
                    }
                    break;
                case PixelType.RGB:
                    while (length > 0)
                    {
                        byte b = (byte)(255f * (*src));
                        bw.Write(b);
                        bw.Write(b);
                        bw.Write(b);
                        src++;
                        length--;
                    }
                    break;
                case PixelType.ABGR16:
                    while (length > 0)
                    {
                        const float c = 65535f;
                        // One 16-bit gray value fills the three color words, and the last word is
                        // 65535 for an opaque alpha.
                        UInt16 r = (UInt16)(c * *src);
                        bw.Write(r); //Red
                        bw.Write(r); //Green
                        bw.Write(r); //Blue
                        bw.Write((UInt16)65535);
                    
                        src++;
                        length--;
                    }
                    break;
                case PixelType.ABGR10:
                    while (length > 0)
                    {
                        const float c = 1023f;
                        int r = (int)(c * (*src));
                        // Packs the same 10-bit gray into the R, G and B fields, and puts 3, the
                        // maximum 2-bit alpha, in the top bits. Example: 0.5 gives 511, which is
                        // 511 | 511 << 10 | 511 << 20 | 3 << 30.
                        int j = r | r << 10 | r << 20 | 3 << 30;
                        bw.Write(j);
                        src++;
                        length--;
                    }
                    break;
                case PixelType.ABGR32F:
                    while (length > 0)
                    {
                        float f = *src;
                        bw.Write(f);
                        bw.Write(f);
                        bw.Write(f);
                        // Three copies of the gray float are followed by 1 for an opaque alpha, 16
                        // bytes per pixel.
                        bw.Write(1f);
                        src++;
                        length--;
                    }
                    break;
                case PixelType.ABGR16F:
                    {
                        float f = 1;
                        // The opaque-alpha half is the same for every pixel, so it is converted
                        // once before the loop.
                        ushort a = Util.FloatToHalf(f);
                        while (length > 0)
                        {
                            f = *src;
                            ushort r = Util.FloatToHalf(f);
                            bw.Write(r);
                            bw.Write(r);
                            bw.Write(r);
                            bw.Write(a);
                            src++;
                            length--;
                        }
                    }
                    break;
                default:
                    throw new Exception("Unable to read pixel type: " + pixelType.ToString());
            }
        }

        /// <summary>
        /// Return a struct containing information on the next pixel in stream
        /// </summary>
        public static void FromStream(PixelType pixelType, Stream s, out PixelValue pv)
        {
            // Unlike the pointer overload, this reads every channel of a single pixel into pv.
            // Each case must assign all four channels, because pv is an out parameter.
            switch (pixelType)
            {
                case PixelType.UnsignedByte:
                    PixelValue.SetByte((byte)s.ReadByte(), out pv);
                    break;
                case PixelType.UnsignedShort:
                case PixelType.A8L8:
                    // Little-endian 16-bit gray, stored in all three color channels with opaque
                    // alpha.
                    float uv = ((s.ReadByte()) | (s.ReadByte() << 8)) / 65535f;
                    pv.R = uv;
                    pv.G = uv;
                    pv.B = uv;
                    pv.A = 1;
                    break;
                case PixelType.SignedShort:
                    // The two bytes are combined low byte first, then narrowed to Int16 so the
                    // sign bit is restored before SetShort rescales the value.
                    PixelValue.SetShort((Int16)((s.ReadByte()) | (s.ReadByte() << 8)), out pv);
                    break;
                case PixelType.RGB:
                    // Despite their names, g holds the first byte (blue in Write's layout) and b
                    // holds the second (green). The argument order passed to SetByte puts R, G and
                    // B back in place.
                    byte g = (byte)s.ReadByte();
                    byte b = (byte)s.ReadByte();
                    PixelValue.SetByte((byte)s.ReadByte(), b, g, 255, out pv);
                    break;
                case PixelType.ARGB:
                    // The same naming applies: the first byte is blue and the second is green.
                    // SetByte(r, b, g, a) assigns them to the G and B channels correctly.
                    g = (byte)s.ReadByte();
                    b = (byte)s.ReadByte();
                    byte r = (byte)s.ReadByte();
                    byte a = (byte)s.ReadByte();
                    PixelValue.SetByte(r, b, g, a, out pv);
                    break;
                case PixelType.ABGR16:
                    const float c2 = 65535f;

                    // Channels are read in the R, G, B, A order that Write produces for ABGR16,
                    // each one 16 bits and little-endian.
                    float rf = ((s.ReadByte()) | (s.ReadByte() << 8)) / c2;
                    float gf = ((s.ReadByte()) | (s.ReadByte() << 8)) / c2;
                    float bf = ((s.ReadByte()) | (s.ReadByte() << 8)) / c2;
                    float af = ((s.ReadByte()) | (s.ReadByte() << 8)) / c2;
                    PixelValue.SetFloat(rf, gf, bf, af, out pv);
                    break;
                case PixelType.ABGR10:
                    const float cdc = 1023f;
                    const float cdd = 3f; // Otherwise the only values should be integral.

                    // Unpacks the same 10-10-10-2 layout as the pointer reader.
                    int value = (s.ReadByte()) | (s.ReadByte() << 8) | (s.ReadByte() << 16) | (s.ReadByte() << 24);
                    int a10 = (value >> 30) & 0x3;
                    int b10 = (value >> 20) & 0x3FF;
                    int g10 = (value >> 10) & 0x3FF;
                    int r10 = (value) & 0x3FF;

                    // The 2-bit alpha divides by 3, so its four levels are 0, 1/3, 2/3 and 1.
                    af = a10 / cdd;
                    bf = b10 / cdc;
                    gf = g10 / cdc;
                    rf = r10 / cdc;

                    PixelValue.SetFloat(rf, gf, bf, af, out pv);
                    break;
                case PixelType.ABGR32F:
                    byte[] buffer = new byte[16];
                    s.Read(buffer, 0, 16);
                    af = BitConverter.ToSingle(buffer, 0);
                    bf = BitConverter.ToSingle(buffer, 4);
                    gf = BitConverter.ToSingle(buffer, 8);
                    rf = BitConverter.ToSingle(buffer, 12);
                    // The locals were filled in stream order, so the first float, named af, is the
                    // first channel Write stores. Passing them in this order assigns it to R, and
                    // likewise for the others.
                    PixelValue.SetFloat(af, bf, gf, rf, out pv);
                    break;
                case PixelType.ABGR16F:
                    // Half floats are read in stream order and assigned R, G, B, A by the SetFloat
                    // call below, as in the ABGR32F case.
                    af = Util.HalfToFloat((ushort)((s.ReadByte()) | (s.ReadByte() << 8)));
                    bf = Util.HalfToFloat((ushort)((s.ReadByte()) | (s.ReadByte() << 8)));
                    gf = Util.HalfToFloat((ushort)((s.ReadByte()) | (s.ReadByte() << 8)));
                    rf = Util.HalfToFloat((ushort)((s.ReadByte()) | (s.ReadByte() << 8)));
                    PixelValue.SetFloat(af, bf, gf, rf, out pv);
                    break;
                default:
                    throw new Exception("Unable to read pixel type: " + pixelType.ToString());
            }
        }
        #endregion

        public override string ToString()
        {
            // Each channel is shown to three decimals, for example "(rgba 1.000 0.500 0.000
            // 1.000)".
            return string.Format("(rgba {0:0.000} {1:0.000} {2:0.000} {3:0.000})", R, G, B, A);
        }


        public bool EqualsAlmost(PixelValue other, float epsilon)
        {
            // Each channel must differ by strictly less than epsilon, so an epsilon of 0 never
            // matches, not even identical values.
            return Math.Abs(this.R - other.R) < epsilon && Math.Abs(this.G - other.G) < epsilon &&
                   Math.Abs(this.B - other.B) < epsilon && Math.Abs(this.A - other.A) < epsilon;
        }
    }
}
