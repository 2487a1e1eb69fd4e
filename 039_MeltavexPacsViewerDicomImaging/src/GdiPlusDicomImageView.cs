/*
 * Renders DICOM images through GDI+ Bitmaps. AllocateResources creates or reuses _displayBitmap,
 * making it 24-bit RGB for color images or when bitmap manipulation is off, and 8-bit indexed with
 * a gray palette otherwise. FillResourcePixels checks the data rectangle against the bitmap and
 * the image. It then either decodes ImageData as an encoded image and draws it, or locks the
 * bitmap, copies it to a managed buffer, writes LUT-mapped pixels through one of three copy
 * routines and copies the buffer back. PrepareResourceForDrawing points _interpolatedBitmap at the
 * same bitmap, and DoDraw hands it to the renderer with rectangles, transform, pixel padding and
 * an optional color map; FillResourcePixels needs a bitmap from AllocateResources, and DoDraw
 * needs PrepareResourceForDrawing to have run.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Matrix = System.Drawing.Drawing2D.Matrix;
using System.Runtime.InteropServices;
using Meltavex.Pacs.Documents;
using Meltavex.PACS.Graphics;
using System.IO;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary> 
    /// Implements a DicomImageView using GdiPlus 
    /// </summary>
    public class GdiPlusDicomImageView : DicomImageView
    {
        #region Member Data

        /// <summary>
        /// Holds the display pixels; it is kept between calls and reused while its size matches the
        /// data rectangle.
        /// </summary>
        Bitmap _displayBitmap = null;
        /// <summary>
        /// Refers to the same object as _displayBitmap once PrepareResourceForDrawing has run; this
        /// is what DoDraw draws.
        /// </summary>
        Bitmap _interpolatedBitmap = null;

        #endregion


        /// <summary> Construct a GdiPlusDicomImageView from an ImageDicomFileDocumentViewModel </summary>
        public GdiPlusDicomImageView(ImageDicomFileDocumentViewModel image, int FrameNumber, bool throwException)
            : base(image, FrameNumber, throwException)
        {
            // nop
        }

        /// <summary>Cleanup system resources</summary>
        public override void Dispose()
        {
            lock (this)
            {
                DisposeDisplayData();
                base.Dispose();
            }
        }

        /// <summary>
        /// Process a subtract instruction: this image minus the references image
        /// </summary>
        public override void Subtract(IDicomImageView reference)
        {
            if (reference is DicomImageView)
                Subtract_Obsolete(reference as DicomImageView);
        }

        /// <summary>
        /// True from the first allocation until DisposeDisplayData clears the bitmap.
        /// </summary>
        protected override bool DisplaySurfaceLoaded
        {
            get { return _displayBitmap != null; }
        }

        /// <summary> Cleanup system resources </summary>
        protected override void DisposeDisplayData()
        {
            lock (this)
            {
                // Base data is released first, then both bitmaps; the lock makes this exclusive
                // with Dispose, which takes the same lock.
                base.DisposeDisplayData();

                if (_displayBitmap != null)
                {
                    _displayBitmap.Dispose();
                    _displayBitmap = null;
                }

                if (_interpolatedBitmap != null)
                {
                    _interpolatedBitmap.Dispose();
                    _interpolatedBitmap = null;
                }
            }
        }

        /// <summary> 
        /// Allocate resources for the display data 
        /// </summary>
        protected override void AllocateResources(IGraphicsRenderer g, DisplayImage imageDisplayData, out bool dataChanged)
        {
            // Reuse is decided by size alone: a bitmap of the same size is kept and the caller is
            // told nothing changed.
            if (_displayBitmap != null && imageDisplayData.DataRect.Size == _displayBitmap.Size)
            {
                dataChanged = false;
                return;
            }

            dataChanged = true;

            if (_displayBitmap != null)
                _displayBitmap.Dispose();

            Size size = imageDisplayData.DataRect.Size;

            // Color images get a 24-bit bitmap of the data rectangle's size, with no palette.
            if (DicomImage.IsColorImage)
            {
                _displayBitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
                return;
            }
            
            if (!_allowBitmapManipulation)
            {
                // Without bitmap manipulation the bitmap takes the full DICOM image size, since
                // FillResourcePixels draws the decoded source image into it instead of writing
                // pixels.
                _displayBitmap = new Bitmap(DicomImage.Width, DicomImage.Height, PixelFormat.Format24bppRgb);
                return;
            }
            
            // Monochrome...
            _displayBitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format8bppIndexed);
            // The first NumShadesOfGray palette entries form a gray ramp, so a LUT output byte v
            // displays as gray v.
            ColorPalette palette = _displayBitmap.Palette;

            for (int i = 0; i < NumShadesOfGray; i++)
                palette.Entries[i] = Color.FromArgb(i, i, i);

            // The Palette getter returns a copy, so the edited palette must be assigned back to
            // take effect.
            _displayBitmap.Palette = palette;
        }

        /// <summary> copy the imageDisplayData into the allocated resources </summary>
        protected override void FillResourcePixels(DisplayImage imageDisplayData)
        {
            // The data rectangle must fit in the bitmap and lie inside the image; e.g. an image
            // 512 wide with DataRect.X 100 and width 450 ends at 550 and throws.
            if (imageDisplayData.DataRect.Size.Width > _displayBitmap.Width ||
                imageDisplayData.DataRect.Size.Height > _displayBitmap.Height)
            {
                throw new Exception("Image Display Data is larger than the display bitmap");
            }

            if (imageDisplayData.ImageSize.Width < imageDisplayData.DataRect.Width + imageDisplayData.DataRect.X)
            {
                throw new Exception("Image Width is smaller than the destination bitmap width");
            }

            if (imageDisplayData.ImageSize.Height < imageDisplayData.DataRect.Height + imageDisplayData.DataRect.Y)
            {
                throw new Exception("Image Height is smaller than the destination bitmap");
            }

            if (!_allowBitmapManipulation)
            {
                using (Graphics g = Graphics.FromImage(_displayBitmap))
                {
                    // ImageData is treated here as an encoded image stream, and its SourceRect is
                    // scaled to fill the whole bitmap.
                    Image tmpImg = Image.FromStream(new MemoryStream(imageDisplayData.ImageData));
                    g.DrawImage(tmpImg, new Rectangle(Point.Empty, _displayBitmap.Size),
                        imageDisplayData.SourceRect, GraphicsUnit.Pixel);
                }
                // On both paths DeallocateDisplayData is called once the bitmap holds the pixels.
                DeallocateDisplayData();
                return;
            }


            byte[] buffer;
            // The bitmap is locked in its own pixel format, so 8-bit indexed and 24-bit RGB
            // layouts both keep their native stride.
            BitmapData destData = _displayBitmap.LockBits(new Rectangle(0, 0, _displayBitmap.Width, _displayBitmap.Height),
                                        ImageLockMode.ReadWrite, _displayBitmap.PixelFormat);


            int dstStride = destData.Stride;
            int dstSize = _displayBitmap.Height * destData.Stride;

            buffer = new byte[dstSize];

            // Copying the current bits out first keeps row padding and any pixels outside the data
            // rectangle when the buffer is written back.
            Marshal.Copy(destData.Scan0, buffer, 0, dstSize);


            // Color is checked before bit depth, so a color image never reaches the monochrome
            // routines.
            if (DicomImage.IsColorImage)
            {
                CopyColorData(imageDisplayData, dstStride, buffer);
            }
            else if (((DicomFileDocument)DicomImage.Model).GetIOD<Meltavex.Common.DicomData.Iod.ImagePixelModuleIOD>().BitsAllocated > 8)
            {
                CopyMonoChromeDataLargerThan8Bit(imageDisplayData, dstStride, buffer);
            }
            else
            {
                CopyMonoChromeDataLessThan8Bit(imageDisplayData, dstStride, buffer);
            }

            // The buffer is written back and the bitmap unlocked before DeallocateDisplayData
            // runs.
            Marshal.Copy(buffer, 0, destData.Scan0, dstSize);

            _displayBitmap.UnlockBits(destData);

            DeallocateDisplayData();
        }

        /// <summary>
        /// Writes one byte per pixel: each source byte of the data rectangle is mapped through LUT
        /// into the destination row. With padding enabled, the mask is cleared first and then
        /// marked, at image coordinates, for every pixel whose value falls outside
        /// MinValue..MaxValue.
        /// </summary>
        private void CopyMonoChromeDataLessThan8Bit(DisplayImage imageDisplayData, int destStride, byte[] destBuffer)
        {
            // with priority on performance, the loop coding was purposefully done with replication (to avoid functions calls where possible)
            int imgWidth = imageDisplayData.ImageSize.Width;
            Size dr = imageDisplayData.DataRect.Size;
            bool hasPadVal = PixelPadding.HasPixelPadding;
            int minPadVal = (int)PixelPadding.MinValue;
            int maxPadVal = (int)PixelPadding.MaxValue;
            BitStream mask;
            if (hasPadVal)
            {
                if (PixelPadding.Mask != null) PixelPadding.Mask.ClearAll();
                mask = PixelPadding.Mask;
            }
            else
            {
                mask = new BitStream(1, 1, 1); // dummy instance so that mask is always assigned
            }

            // imgx and imgy walk the source in image coordinates while x and y index the
            // destination; source rows are ImageSize.Width bytes apart with no padding.
            int imgy = imageDisplayData.DataRect.Y;
            for (int y = 0; y < dr.Height; y++)
            {
                int imgx = imageDisplayData.DataRect.X;
                for (int x = 0; x < dr.Width; x++)
                {
                    //read LUT value from original image - obtain via LUT that is calculated based on things like brightness/contrast/etc...
                    byte b = LUT[imageDisplayData.ImageData[imgy * imgWidth + imgx]];
                    destBuffer[y * destStride + x] = b;

                    //mark the pixels that fall outside the padding range, storing a bit associated with that pixel in that position
                    if (hasPadVal)
                    {
                        // In this routine the range test uses the LUT output b, not the raw
                        // sample.
                        if (b < minPadVal || b > maxPadVal) mask.SetAbsolute(imgx, imgy, true);
                    }
                    imgx++;
                }
                imgy++;
            }

            // The mask is cleaned up only when padding is enabled, after the whole rectangle has
            // been marked.
            if (PixelPadding.HasPixelPadding) PixelPadding.CleanupMask();
        }

        /// <summary>
        /// Same walk as the 8-bit routine, but each source pixel is two bytes.
        /// </summary>
        private void CopyMonoChromeDataLargerThan8Bit(DisplayImage imageDisplayData, int destStride, byte[] destBuffer)
        {
            // with priority on performance, the loop coding was purposefully done with replication (to avoid functions calls where possible)
            int imgWidth = imageDisplayData.ImageSize.Width;
            Size dr = imageDisplayData.DataRect.Size;
            bool hasPadVal = PixelPadding.HasPixelPadding;
            int minPadVal = (int)PixelPadding.MinValue;
            int maxPadVal = (int)PixelPadding.MaxValue;
            BitStream mask;
            if (hasPadVal)
            {
                if (PixelPadding.Mask != null) PixelPadding.Mask.ClearAll();
                mask = PixelPadding.Mask;
            }
            else
            {
                mask = new BitStream(1, 1, 1); // dummy instance so that mask is always assigned
            }

            int imgy = imageDisplayData.DataRect.Y;
            for (int y = 0; y < dr.Height; y++)
            {
                int imgx = imageDisplayData.DataRect.X;
                for (int x = 0; x < dr.Width; x++)
                {
                    int destpos = y * destStride + x;
                    int imgpos = imgy * imgWidth + imgx;

                    // Reads the sample at byte offset imgpos * 2 in machine byte order; e.g. pixel
                    // (3, 2) of a 512-wide image is imgpos 1027, bytes 2054 and 2055. LUT needs an
                    // entry for every value up to the largest sample.
                    ushort sval = BitConverter.ToUInt16(imageDisplayData.ImageData, imgpos * 2);

                    destBuffer[destpos] = LUT[sval];

                    //mark the pixels that fall outside the padding range, storing a bit associated with that pixel in that position
                    if (hasPadVal)
                    {
                        // Here the range test uses the raw 16-bit sample, not the LUT output.
                        if (sval < minPadVal || sval > maxPadVal) mask.SetAbsolute(imgx, imgy, true);
                    }
                    imgx++;
                }
                imgy++;
            }

            if (PixelPadding.HasPixelPadding) PixelPadding.CleanupMask();
        }

        /// <summary>
        /// Source pixels are three bytes each, packed without row padding; the LUT adjusts only the
        /// HSV value channel, so hue and saturation pass through unchanged.
        /// </summary>
        private void CopyColorData(DisplayImage imageDisplayData, int destStride, byte[] destBuffer)
        {
            int imgWidth = imageDisplayData.ImageSize.Width;
            Size dr = imageDisplayData.DataRect.Size;

            int imgy = imageDisplayData.DataRect.Y;

            for (int y = 0; y < dr.Height; y++)
            {
                int imgx = imageDisplayData.DataRect.X;

                for (int x = 0; x < dr.Width; x++)
                {
                    // destpos and imgpos are byte offsets of the pixel within its row, at three
                    // bytes per pixel.
                    int destpos = x * 3;
                    int imgpos = imgx * 3;

                    int ori = imgy * imgWidth * 3 + imgpos;

                    // Pixels whose three source bytes would run past ImageData are skipped; e.g.
                    // with 30 bytes, ori 28 needs indices up to 30 and is skipped.
                    if (ori + 2 < imageDisplayData.ImageData.Length)
                    {
                        byte R = imageDisplayData.ImageData[ori++];
                        byte G = imageDisplayData.ImageData[ori++];
                        byte B = imageDisplayData.ImageData[ori];

                        // The R, G and B variables are reused to carry H, S and V between the two
                        // conversions.
                        ImageDicomFileDocumentViewModel.RGBToHSV(R, G, B, out R, out G, out B);  // BGR to HSV
                        B = LUT[B];                                                              // apply LUT to V of HSV
                        ImageDicomFileDocumentViewModel.HSVToRGB(R, G, B, out R, out G, out B);  // HSV to BGR


                        // Destination rows use the bitmap stride, which can be wider than width ×
                        // 3.
                        int pos = y * destStride + destpos;

                        if (pos + 2 < destBuffer.Length)
                        {
                            // GDI+ 24-bit RGB stores bytes in blue, green, red order, so the
                            // channels are written in reverse.
                            destBuffer[pos++] = B;
                            destBuffer[pos++] = G;
                            destBuffer[pos] = R;
                        }
                    }

                    imgx++;
                }

                imgy++;
            }
        }
        /// <summary> Prepare the resource for drawing </summary>
        protected override void PrepareResourceForDrawing(IGraphicsRenderer renderer, Size destinationSize )
        {
            // No resampling is done here: destinationSize is not used and the display bitmap
            // itself is drawn, with scaling passed to the renderer through the rectangles and
            // transform in DoDraw.
            _interpolatedBitmap = _displayBitmap;
        }
        
        /// <summary> Render the bitmap </summary>
        protected override void DoDraw(IGraphicsRenderer renderer, Rectangle destinationRect, Rectangle srcRect, Matrix renderTransform)
        {
            bool colorize = false;
            ColorMap[] colorMap = null;

            // Without a settings provider, colorizing is off and no color map is fetched.
            if (SettingsProvider != null )
            {
                // The settings provider decides whether to colorize, given whether a color map
                // name is set.
                colorize = SettingsProvider.ShouldColorize(!string.IsNullOrWhiteSpace( _colorMapName));
                colorMap = SettingsProvider.GetColorMap(_colorMapName);
            }

            // PixelPadding is passed along with the bitmap, rectangles and transform.
            DrawImageParameters drawParms = new DrawImageParameters(_interpolatedBitmap, destinationRect, srcRect, 
                GraphicsUnit.Pixel, renderTransform, PixelPadding, null );

           
            // The settings color map is used only when colorizing and non-null; otherwise the
            // highlight map, if any, is used.
            if (colorize && colorMap != null)
            {
                drawParms.ColorMap = colorMap;
            }
            else if (_highlightMap != null)
            {
                drawParms.ColorMap = _highlightMap;
            }

            Meltavex.Common.DicomData.Iod.SOPCommonModuleIOD sopCommon = new Meltavex.Common.DicomData.Iod.SOPCommonModuleIOD(((DicomFileDocument)DicomImage.Model).DicomFile.DataSet);

            renderer.DrawImage(drawParms);
        }
    }
}
