/*
 * Builds a single-page PDF 1.4 file by hand. The image is JPEG-encoded and embedded unchanged as a
 * DCTDecode image XObject, and a short content stream scales it to fill the page. A
 * cross-reference table then records where each of the five objects starts so that readers can
 * locate them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Writes images as PDF documents.
    /// </summary>
    internal static class PDFHelper
    {
        /// <summary>
        /// A one-page PDF showing the image (JPEG-compressed) over the whole page; the page is the
        /// image's size at its own resolution (96 dpi when it names none).
        /// </summary>
        public static byte[] ImageToPdfPage(Image image)
        {
            byte[] jpeg;
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }

            // Page size is in points, 72 per inch. For example, a 1024-pixel-wide image at 96 dpi
            // gives 1024 * 72 / 96 = 768 points.
            float dpiX = image.HorizontalResolution > 0 ? image.HorizontalResolution : 96f;
            float dpiY = image.VerticalResolution > 0 ? image.VerticalResolution : 96f;
            // The invariant culture keeps the decimal separator a period; a comma there would not
            // be read as one PDF number.
            string width = (image.Width * 72f / dpiX).ToString("0.##", CultureInfo.InvariantCulture);
            string height = (image.Height * 72f / dpiY).ToString("0.##", CultureInfo.InvariantCulture);
            // The cm matrix scales the unit square an image is drawn into up to the page size, so
            // Im0 covers the whole MediaBox.
            string content = string.Format("q {0} 0 0 {1} 0 0 cm /Im0 Do Q", width, height);

            using (var pdf = new MemoryStream())
            {
                // Index 0 stays unused. Entries 1 to 5 hold the start of objects 1 to 5, taken
                // from Position just before each object is written.
                var offsets = new long[6];
                // All text written is ASCII, so byte counts equal character counts; object 5's
                // /Length relies on this.
                Action<string> write = text => { byte[] b = Encoding.ASCII.GetBytes(text); pdf.Write(b, 0, b.Length); };

                write("%PDF-1.4\n");
                offsets[1] = pdf.Position;
                write("1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
                offsets[2] = pdf.Position;
                write("2 0 obj\n<< /Type /Pages /Kids [3 0 R] /Count 1 >>\nendobj\n");
                offsets[3] = pdf.Position;
                write(string.Format("3 0 obj\n<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >>\nendobj\n", width, height));
                offsets[4] = pdf.Position;
                // /Length is the JPEG's byte count, and those raw bytes follow the stream keyword
                // directly.
                write(string.Format("4 0 obj\n<< /Type /XObject /Subtype /Image /Width {0} /Height {1} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length {2} >>\nstream\n", image.Width, image.Height, jpeg.Length));
                pdf.Write(jpeg, 0, jpeg.Length);
                write("\nendstream\nendobj\n");
                offsets[5] = pdf.Position;
                write(string.Format("5 0 obj\n<< /Length {0} >>\nstream\n{1}\nendstream\nendobj\n", content.Length, content));

                // startxref has to give the exact byte offset of the xref keyword.
                long xref = pdf.Position;
                // Entry 0 is the required free-list head. Each entry is exactly 20 bytes; for
                // example, offset 9 becomes 0000000009 00000 n followed by a space and a newline.
                var table = new StringBuilder("xref\n0 6\n0000000000 65535 f \n");
                for (int i = 1; i < offsets.Length; i++)
                    table.AppendFormat("{0:D10} 00000 n \n", offsets[i]);
                write(table.ToString());
                write(string.Format("trailer\n<< /Size 6 /Root 1 0 R >>\nstartxref\n{0}\n%%EOF\n", xref));
                return pdf.ToArray();
            }
        }
    }
}
