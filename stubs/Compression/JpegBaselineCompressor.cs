// Stand-in for the native image compression library (Meltavex.Libraries.Compression), which wraps
// outside JPEG and JPEG 2000 engines that no registry serves.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Meltavex.Libraries.Compression
{
    /// <summary>
    /// Baseline (8-bit, lossy) JPEG through GDI+. Decompressed images are 24-bit RGB, three
    /// samples a pixel, rows without padding; 8-bit grayscale input is compressed as such.
    /// </summary>
    internal sealed class JpegBaselineCompressor : IImageCompressor
    {
        public RawImage Compress(RawImage image)
        {
            return Compress(image, null);
        }

        public RawImage Compress(RawImage image, int quality)
        {
            var parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
            return Compress(image, parameters);
        }

        private static RawImage Compress(RawImage image, EncoderParameters parameters)
        {
            if (image == null)
                throw new ArgumentNullException("image");

            bool gray = image.PixelDepth == 8;
            int width = (int)image.Width;
            int height = (int)image.Height;
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                var row = new byte[data.Stride];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // GDI+ keeps 24-bit pixels in B, G, R order.
                        if (gray)
                        {
                            byte v = image.Buffer[y * width + x];
                            row[x * 3] = row[x * 3 + 1] = row[x * 3 + 2] = v;
                        }
                        else
                        {
                            int i = (y * width + x) * 3;
                            row[x * 3] = image.Buffer[i + 2];
                            row[x * 3 + 1] = image.Buffer[i + 1];
                            row[x * 3 + 2] = image.Buffer[i];
                        }
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
                }
                bitmap.UnlockBits(data);

                using (var output = new MemoryStream())
                {
                    if (parameters == null)
                        bitmap.Save(output, ImageFormat.Jpeg);
                    else
                        bitmap.Save(output, Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
                    return new RawImage
                    {
                        Buffer = output.ToArray(),
                        CompressionMethod = ImageCompressionMethod.Lossy,
                        Width = image.Width,
                        Height = image.Height,
                        PixelDepth = image.PixelDepth,
                        ColorComponents = image.ColorComponents,
                        SignedSamples = false
                    };
                }
            }
        }

        public RawImage Decompress(RawImage image)
        {
            if (image == null)
                throw new ArgumentNullException("image");

            using (var input = new MemoryStream(image.Buffer))
            using (var decoded = new Bitmap(input))
            {
                int width = decoded.Width;
                int height = decoded.Height;
                var pixels = new byte[width * height * 3];
                using (var bitmap = decoded.Clone(new Rectangle(0, 0, width, height), PixelFormat.Format24bppRgb))
                {
                    var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                    var row = new byte[data.Stride];
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, data.Stride);
                        for (int x = 0; x < width; x++)
                        {
                            int i = (y * width + x) * 3;
                            pixels[i] = row[x * 3 + 2];
                            pixels[i + 1] = row[x * 3 + 1];
                            pixels[i + 2] = row[x * 3];
                        }
                    }
                    bitmap.UnlockBits(data);
                }
                return new RawImage
                {
                    Buffer = pixels,
                    CompressionMethod = ImageCompressionMethod.Uncompressed,
                    Width = (uint)width,
                    Height = (uint)height,
                    PixelDepth = 24,
                    ColorComponents = 3,
                    SignedSamples = false
                };
            }
        }

        public RawImage Truncate(RawImage image, float bitRate)
        {
            throw new NotSupportedException("Quality layers belong to JPEG 2000, which has no engine here.");
        }

        public void ReadLayers(RawImage image, uint[] layers)
        {
            throw new NotSupportedException("Quality layers belong to JPEG 2000, which has no engine here.");
        }
    }
}
