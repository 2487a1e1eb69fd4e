// Stand-in for the native image compression library (Meltavex.Libraries.Compression), which wraps
// outside JPEG and JPEG 2000 engines that no registry serves. Its JPEG 2000 engine is handed on to
// OpenJPEG 2.5 (Debian's libopenjp2-7) through P/Invoke.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Meltavex.Libraries.Compression
{
    /// <summary>
    /// JPEG 2000 code streams (J2K, as DICOM carries them) through OpenJPEG. Compress codes
    /// losslessly (reversible 5/3 wavelet); Truncate codes the image again at the given bit rate;
    /// Decompress gives the samples back interleaved, one byte a sample up to 8 bits, else two
    /// (little endian), rows without padding, with PixelDepth the bits the samples carry.
    /// </summary>
    internal sealed class Jpeg2000Compressor : IImageCompressor
    {
        public RawImage Compress(RawImage image)
        {
            return Encode(image, 0f, 0f);
        }

        /// <summary>
        /// Quality 100 is lossless; below it, the quality is the peak signal to noise ratio (dB)
        /// the coder aims at.
        /// </summary>
        public RawImage Compress(RawImage image, int quality)
        {
            return Encode(image, 0f, quality >= 100 ? 0f : Math.Max(quality, 1));
        }

        public RawImage Decompress(RawImage image)
        {
            if (image == null)
                throw new ArgumentNullException("image");

            int width, height, components, precision;
            bool signed;
            int[][] samples = Decode(image.Buffer, out width, out height, out components, out precision, out signed);
            int bytes = precision <= 8 ? 1 : 2;
            var buffer = new byte[width * height * components * bytes];
            for (int i = 0; i < width * height; i++)
            {
                for (int c = 0; c < components; c++)
                {
                    int value = samples[c][i];
                    int at = (i * components + c) * bytes;
                    buffer[at] = (byte)value;
                    if (bytes == 2)
                        buffer[at + 1] = (byte)(value >> 8);
                }
            }
            return new RawImage
            {
                Buffer = buffer,
                CompressionMethod = ImageCompressionMethod.Uncompressed,
                Width = (uint)width,
                Height = (uint)height,
                PixelDepth = (uint)(precision * components),
                ColorComponents = (uint)components,
                SignedSamples = signed
            };
        }

        /// <summary>
        /// Codes the image again so that it takes bitRate bits a pixel (all samples together).
        /// </summary>
        public RawImage Truncate(RawImage image, float bitRate)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            if (bitRate <= 0)
                throw new ArgumentOutOfRangeException("bitRate");

            RawImage decoded = Decompress(image);
            RawImage truncated = Encode(decoded, decoded.PixelDepth / bitRate, 0f);
            truncated.PixelDepth = image.PixelDepth;
            return truncated;
        }

        /// <summary>
        /// Fills layers with the code stream length up to the end of each quality layer, in
        /// order. The layer ends are found by the packets' start-of-packet markers in a
        /// layer-first stream; without them every layer is given the whole length.
        /// </summary>
        public void ReadLayers(RawImage image, uint[] layers)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            byte[] data = image.Buffer;
            int count = 0;
            int codingStyle = 0;
            int order = 0;
            for (int i = 2; i + 9 < data.Length; i++)
            {
                // COD: marker, length, Scod, progression order, number of layers.
                if (data[i] == 0xFF && data[i + 1] == 0x52)
                {
                    codingStyle = data[i + 4];
                    order = data[i + 5];
                    count = (data[i + 6] << 8) | data[i + 7];
                    break;
                }
            }
            if (count == 0)
                throw new InvalidDataException("The code stream has no coding style marker.");

            var packets = new System.Collections.Generic.List<int>();
            if ((codingStyle & 2) != 0 && order == 0)
            {
                for (int i = 0; i + 1 < data.Length; i++)
                {
                    if (data[i] == 0xFF && data[i + 1] == 0x91)
                        packets.Add(i);
                }
            }
            for (int l = 0; l < count && l < layers.Length; l++)
            {
                int end = (l + 1) * packets.Count / count;
                layers[l] = (uint)(end < packets.Count && packets.Count % count == 0 ? packets[end] : data.Length);
            }
        }

        /// <summary>
        /// Codes image at the given compression ratio (0: lossless) or, when quality is above 0,
        /// at that peak signal to noise ratio.
        /// </summary>
        private static RawImage Encode(RawImage image, float ratio, float quality)
        {
            if (image == null)
                throw new ArgumentNullException("image");

            int width = (int)image.Width;
            int height = (int)image.Height;
            int components = (int)Math.Max(1, image.ColorComponents);
            int pixels = width * height;
            if (pixels == 0 || image.Buffer == null || image.Buffer.Length < pixels * components)
                throw new ArgumentException("The image buffer does not hold the image.", "image");
            int bytes = Math.Min(2, image.Buffer.Length / (pixels * components));
            int precision = (int)image.PixelDepth / components;
            if (precision <= 0 || precision > bytes * 8)
                precision = bytes * 8;

            var parameters = new OpjImageComponentParameters[components];
            for (int c = 0; c < components; c++)
            {
                parameters[c] = new OpjImageComponentParameters
                {
                    dx = 1, dy = 1, w = (uint)width, h = (uint)height,
                    prec = (uint)precision, bpp = (uint)precision, sgnd = image.SignedSamples ? 1u : 0u
                };
            }

            IntPtr opjImage = opj_image_create((uint)components, parameters, components == 3 ? 1 : 2);
            IntPtr codec = IntPtr.Zero;
            IntPtr settings = AllocZeroed(65536);
            var output = new MemoryStream();
            var errors = new StringBuilder();
            try
            {
                if (opjImage == IntPtr.Zero)
                    throw new OutOfMemoryException("OpenJPEG could not create the image.");
                var header = (OpjImage)Marshal.PtrToStructure(opjImage, typeof(OpjImage));
                header.x0 = header.y0 = 0;
                header.x1 = (uint)width;
                header.y1 = (uint)height;
                Marshal.StructureToPtr(header, opjImage, false);

                int componentSize = Marshal.SizeOf(typeof(OpjImageComponent));
                var values = new int[pixels];
                for (int c = 0; c < components; c++)
                {
                    var component = (OpjImageComponent)Marshal.PtrToStructure(header.comps + c * componentSize, typeof(OpjImageComponent));
                    for (int i = 0; i < pixels; i++)
                    {
                        int at = (i * components + c) * bytes;
                        if (bytes == 1)
                            values[i] = image.SignedSamples ? (sbyte)image.Buffer[at] : image.Buffer[at];
                        else
                            values[i] = image.SignedSamples ? (short)(image.Buffer[at] | (image.Buffer[at + 1] << 8)) : (image.Buffer[at] | (image.Buffer[at + 1] << 8));
                    }
                    Marshal.Copy(values, 0, component.data, pixels);
                }

                opj_set_default_encoder_parameters(settings);
                var coding = (OpjEncoderParameters)Marshal.PtrToStructure(settings, typeof(OpjEncoderParameters));
                coding.tcp_numlayers = 1;
                if (quality > 0)
                {
                    coding.cp_fixed_quality = 1;
                    coding.tcp_distoratio[0] = quality;
                }
                else
                {
                    coding.cp_disto_alloc = 1;
                    coding.tcp_rates[0] = ratio;
                }
                // Each resolution level halves the image; the smallest must keep a pixel.
                int resolutions = 1;
                while (resolutions < 6 && (1 << resolutions) <= Math.Min(width, height))
                    resolutions++;
                coding.numresolution = resolutions;
                Marshal.StructureToPtr(coding, settings, false);

                codec = opj_create_compress(CodecJ2K);
                Callbacks callbacks = new Callbacks(output, errors);
                callbacks.Attach(codec);
                if (opj_setup_encoder(codec, settings, opjImage) == 0)
                    throw Failure("set up the JPEG 2000 encoder", errors);
                IntPtr stream = callbacks.CreateStream(false, 0);
                try
                {
                    if (opj_start_compress(codec, opjImage, stream) == 0 || opj_encode(codec, stream) == 0 || opj_end_compress(codec, stream) == 0)
                        throw Failure("encode the image", errors);
                }
                finally
                {
                    opj_stream_destroy(stream);
                    GC.KeepAlive(callbacks);
                }
            }
            finally
            {
                if (codec != IntPtr.Zero)
                    opj_destroy_codec(codec);
                if (opjImage != IntPtr.Zero)
                    opj_image_destroy(opjImage);
                Marshal.FreeHGlobal(settings);
            }

            return new RawImage
            {
                Buffer = output.ToArray(),
                CompressionMethod = ImageCompressionMethod.JPEG2000,
                Width = image.Width,
                Height = image.Height,
                PixelDepth = image.PixelDepth,
                ColorComponents = (uint)components,
                SignedSamples = image.SignedSamples
            };
        }

        private static int[][] Decode(byte[] data, out int width, out int height, out int components, out int precision, out bool signed)
        {
            if (data == null || data.Length < 12)
                throw new InvalidDataException("No JPEG 2000 code stream.");

            // A JP2 file begins with its signature box; a bare code stream with the SOC marker.
            bool jp2 = data[0] == 0 && data[1] == 0 && data[2] == 0 && data[3] == 12 && data[4] == 0x6A && data[5] == 0x50;
            IntPtr codec = opj_create_decompress(jp2 ? CodecJP2 : CodecJ2K);
            IntPtr settings = AllocZeroed(65536);
            IntPtr opjImage = IntPtr.Zero;
            var errors = new StringBuilder();
            Callbacks callbacks = new Callbacks(new MemoryStream(data, false), errors);
            IntPtr stream = IntPtr.Zero;
            try
            {
                callbacks.Attach(codec);
                opj_set_default_decoder_parameters(settings);
                if (opj_setup_decoder(codec, settings) == 0)
                    throw Failure("set up the JPEG 2000 decoder", errors);
                stream = callbacks.CreateStream(true, data.Length);
                if (opj_read_header(stream, codec, out opjImage) == 0 || opj_decode(codec, stream, opjImage) == 0 || opj_end_decompress(codec, stream) == 0)
                    throw Failure("decode the JPEG 2000 code stream", errors);

                var header = (OpjImage)Marshal.PtrToStructure(opjImage, typeof(OpjImage));
                int componentSize = Marshal.SizeOf(typeof(OpjImageComponent));
                components = (int)header.numcomps;
                var samples = new int[components][];
                width = height = precision = 0;
                signed = false;
                for (int c = 0; c < components; c++)
                {
                    var component = (OpjImageComponent)Marshal.PtrToStructure(header.comps + c * componentSize, typeof(OpjImageComponent));
                    if (c == 0)
                    {
                        width = (int)component.w;
                        height = (int)component.h;
                        precision = (int)component.prec;
                        signed = component.sgnd != 0;
                    }
                    else if (component.w != width || component.h != height)
                    {
                        throw new NotSupportedException("Subsampled JPEG 2000 components are not supported.");
                    }
                    samples[c] = new int[width * height];
                    Marshal.Copy(component.data, samples[c], 0, width * height);
                }
                return samples;
            }
            finally
            {
                if (stream != IntPtr.Zero)
                    opj_stream_destroy(stream);
                opj_destroy_codec(codec);
                if (opjImage != IntPtr.Zero)
                    opj_image_destroy(opjImage);
                Marshal.FreeHGlobal(settings);
                GC.KeepAlive(callbacks);
            }
        }

        private static IntPtr AllocZeroed(int size)
        {
            IntPtr block = Marshal.AllocHGlobal(size);
            Marshal.Copy(new byte[size], 0, block, size);
            return block;
        }

        private static Exception Failure(string what, StringBuilder errors)
        {
            return new InvalidDataException(string.Format("OpenJPEG could not {0}. {1}", what, errors.ToString().Trim()));
        }

        /// <summary>
        /// The stream and message callbacks of one OpenJPEG call, over a memory stream; kept
        /// alive while OpenJPEG may call them.
        /// </summary>
        private sealed class Callbacks
        {
            private readonly MemoryStream data;
            private readonly StringBuilder errors;
            private readonly ReadWriteFunction read;
            private readonly ReadWriteFunction write;
            private readonly SkipFunction skip;
            private readonly SeekFunction seek;
            private readonly MessageFunction message;

            public Callbacks(MemoryStream data, StringBuilder errors)
            {
                this.data = data;
                this.errors = errors;
                read = Read;
                write = Write;
                skip = Skip;
                seek = Seek;
                message = Message;
            }

            public void Attach(IntPtr codec)
            {
                opj_set_error_handler(codec, message, IntPtr.Zero);
            }

            public IntPtr CreateStream(bool input, long length)
            {
                IntPtr stream = opj_stream_create(new UIntPtr(1 << 20), input ? 1 : 0);
                if (input)
                {
                    opj_stream_set_read_function(stream, read);
                    opj_stream_set_user_data_length(stream, (ulong)length);
                }
                else
                {
                    opj_stream_set_write_function(stream, write);
                }
                opj_stream_set_skip_function(stream, skip);
                opj_stream_set_seek_function(stream, seek);
                return stream;
            }

            private UIntPtr Read(IntPtr buffer, UIntPtr count, IntPtr user)
            {
                int n = (int)Math.Min((long)count.ToUInt64(), data.Length - data.Position);
                if (n <= 0)
                    return IntPtr.Size == 8 ? new UIntPtr(ulong.MaxValue) : new UIntPtr(uint.MaxValue);
                var chunk = new byte[n];
                data.Read(chunk, 0, n);
                Marshal.Copy(chunk, 0, buffer, n);
                return new UIntPtr((uint)n);
            }

            private UIntPtr Write(IntPtr buffer, UIntPtr count, IntPtr user)
            {
                int n = (int)count.ToUInt64();
                var chunk = new byte[n];
                Marshal.Copy(buffer, chunk, 0, n);
                data.Write(chunk, 0, n);
                return count;
            }

            private long Skip(long count, IntPtr user)
            {
                // Reading stops at the end; writing may move past it (the gap reads as zeros).
                if (!data.CanWrite)
                    count = Math.Max(-data.Position, Math.Min(count, data.Length - data.Position));
                data.Position += count;
                return count;
            }

            private int Seek(long position, IntPtr user)
            {
                if (position < 0 || (!data.CanWrite && position > data.Length))
                    return 0;
                data.Position = position;
                return 1;
            }

            private void Message(string text, IntPtr user)
            {
                errors.Append(text);
            }
        }

        #region OpenJPEG

        private const string Library = "libopenjp2.so.7";
        private const int CodecJ2K = 0;
        private const int CodecJP2 = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct OpjImageComponentParameters
        {
            public uint dx, dy, w, h, x0, y0, prec, bpp, sgnd;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct OpjImageComponent
        {
            public uint dx, dy, w, h, x0, y0, prec, bpp, sgnd, resno_decoded, factor;
            public IntPtr data;
            public ushort alpha;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct OpjImage
        {
            public uint x0, y0, x1, y1, numcomps;
            public int color_space;
            public IntPtr comps;
            public IntPtr icc_profile_buf;
            public uint icc_profile_len;
        }

        /// <summary>
        /// The leading members of opj_cparameters_t, up to the wavelet choice; the rest of the
        /// structure stays as opj_set_default_encoder_parameters left it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct OpjEncoderParameters
        {
            public int tile_size_on, cp_tx0, cp_ty0, cp_tdx, cp_tdy, cp_disto_alloc, cp_fixed_alloc, cp_fixed_quality;
            public IntPtr cp_matrice, cp_comment;
            public int csty, prog_order;
            // 32 progression order changes (opj_poc_t) of 148 bytes each.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32 * 37)]
            public int[] POC;
            public uint numpocs;
            public int tcp_numlayers;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
            public float[] tcp_rates;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
            public float[] tcp_distoratio;
            public int numresolution, cblockw_init, cblockh_init, mode, irreversible;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate UIntPtr ReadWriteFunction(IntPtr buffer, UIntPtr count, IntPtr user);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate long SkipFunction(long count, IntPtr user);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SeekFunction(long position, IntPtr user);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void MessageFunction([MarshalAs(UnmanagedType.LPStr)] string text, IntPtr user);

        [DllImport(Library)] private static extern IntPtr opj_image_create(uint count, [In] OpjImageComponentParameters[] parameters, int colorSpace);
        [DllImport(Library)] private static extern void opj_image_destroy(IntPtr image);
        [DllImport(Library)] private static extern IntPtr opj_create_compress(int format);
        [DllImport(Library)] private static extern IntPtr opj_create_decompress(int format);
        [DllImport(Library)] private static extern void opj_destroy_codec(IntPtr codec);
        [DllImport(Library)] private static extern void opj_set_default_encoder_parameters(IntPtr parameters);
        [DllImport(Library)] private static extern void opj_set_default_decoder_parameters(IntPtr parameters);
        [DllImport(Library)] private static extern int opj_setup_encoder(IntPtr codec, IntPtr parameters, IntPtr image);
        [DllImport(Library)] private static extern int opj_setup_decoder(IntPtr codec, IntPtr parameters);
        [DllImport(Library)] private static extern int opj_set_error_handler(IntPtr codec, MessageFunction handler, IntPtr user);
        [DllImport(Library)] private static extern int opj_start_compress(IntPtr codec, IntPtr image, IntPtr stream);
        [DllImport(Library)] private static extern int opj_encode(IntPtr codec, IntPtr stream);
        [DllImport(Library)] private static extern int opj_end_compress(IntPtr codec, IntPtr stream);
        [DllImport(Library)] private static extern int opj_read_header(IntPtr stream, IntPtr codec, out IntPtr image);
        [DllImport(Library)] private static extern int opj_decode(IntPtr codec, IntPtr stream, IntPtr image);
        [DllImport(Library)] private static extern int opj_end_decompress(IntPtr codec, IntPtr stream);
        [DllImport(Library)] private static extern IntPtr opj_stream_create(UIntPtr bufferSize, int isInput);
        [DllImport(Library)] private static extern void opj_stream_destroy(IntPtr stream);
        [DllImport(Library)] private static extern void opj_stream_set_read_function(IntPtr stream, ReadWriteFunction function);
        [DllImport(Library)] private static extern void opj_stream_set_write_function(IntPtr stream, ReadWriteFunction function);
        [DllImport(Library)] private static extern void opj_stream_set_skip_function(IntPtr stream, SkipFunction function);
        [DllImport(Library)] private static extern void opj_stream_set_seek_function(IntPtr stream, SeekFunction function);
        [DllImport(Library)] private static extern void opj_stream_set_user_data_length(IntPtr stream, ulong length);

        #endregion
    }
}
