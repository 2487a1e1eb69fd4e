/*
 * Renders a generated 16 by 16 DICOM image with GdiGraphicsRenderer into a bitmap of the same
 * size. It then checks pixel brightness under a set window, and again with the image inverted. The
 * test writes its image to a temporary file with a unique name, and Dispose removes that file;
 * xUnit disposes the class after each test.
 */
using System;
using System.Drawing;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;
using Xunit;

namespace Meltavex.Tests.ViewerDicomImaging
{
    [Collection("WinForms")]
    public class DicomImageViewTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcm");

        public void Dispose()
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        private static Color Render(DicomImageView view, Bitmap bitmap)
        {
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                // The source and destination rectangles both equal the bitmap, so each image pixel
                // lands on exactly one bitmap pixel.
                var parameters = new RenderImageParameters((IntPtr)1, rect, view, rect) { DataReady = true, ScreenSize = rect.Size, RecommendedInterpolationLimit = rect.Size };
                new GdiGraphicsRenderer().RenderDocumentImage(graphics, parameters, true);
            }
            // Pixel (0,8) is the first of row 8, which is index 128. At 16 per step that gives the
            // value 2048, the window centre, so the pixel is mid grey.
            return bitmap.GetPixel(0, 8);
        }

        /// <summary>
        /// The gradient runs from 0 to 4080 in reading order; a window of 1024 around 2048 shows
        /// the first rows black, the last rows white and the middle row grey.
        /// </summary>
        [Fact]
        public void ImageIsDrawnThroughItsWindowAndInvertedOnRequest()
        {
            DicomEditor.DicomEditorTests.WriteImage(path);
            new Meltavex.Pacs.ComponentModel.PacsApplication(new Meltavex.Pacs.DicomEditor.DicomEditorDefinition()).Initialize();
            var image = new ImageDicomFileDocumentViewModel(new ImageDicomFileDocument(DicomFile.FromFile(path)));
            using (var bitmap = new Bitmap(16, 16))
            {
                var view = image.CreateView(false);
                view.WindowCenter = 2048;
                view.WindowWidth = 1024;
                var middle = Render(view, bitmap);
                Assert.InRange(middle.R, 100, 156);
                // Pixel (1,1) is index 17 with value 272, below the window's lower edge of 1536.
                // Pixel (14,14) is index 238 with value 3808, above its upper edge of 2560.
                Assert.Equal(0, bitmap.GetPixel(1, 1).R);
                Assert.Equal(255, bitmap.GetPixel(14, 14).R);

                view.Inverted = true;
                Render(view, bitmap);
                Assert.Equal(255, bitmap.GetPixel(1, 1).R);
                Assert.Equal(0, bitmap.GetPixel(14, 14).R);
                view.Dispose();
            }
        }
    }
}
