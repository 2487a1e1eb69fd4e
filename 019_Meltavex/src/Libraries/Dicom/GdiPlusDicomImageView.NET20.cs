/*
 * Draws DICOM frames through GDI+ Bitmap objects. AllocateResources creates or reuses a bitmap:
 * 24bpp for colour, 8bpp indexed with a gray palette for grayscale, or full-image 24bpp when
 * bitmap manipulation is off. FillResourcePixels checks the display data's bounds and either
 * decodes an encoded image into that bitmap or writes pixels through LockBits, mapping them via
 * LUT. PrepareResourceForDrawing points the destination at the same bitmap, and DoDraw renders it
 * with a colour map, a highlight map or neither. Calls must come in that order, since each step
 * uses the bitmap the previous one set.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace Meltavex.Libraries.Dicom
{
    public class GdiPlusDicomImageView : DicomImageView
    {
        /// <summary>
        /// Receives pixels in FillResourcePixels; PrepareResourceForDrawing sets _destinationBitmap
        /// to this same object, and DoDraw draws that.
        /// </summary>
        private Bitmap _interpolatedBitmap;
        private Bitmap _destinationBitmap;

        public GdiPlusDicomImageView(DicomImage image, int FrameNumber, bool throwException)
            : base(image, FrameNumber, throwException)
        { }

        public override void Dispose()
        {
            lock(this)
            {
                DisposeDisplayData();
                base.Dispose();
            }
        }

        /// <summary>
        /// Releases base display data first, then both bitmaps, which may be the same object after
        /// PrepareResourceForDrawing.
        /// </summary>
        protected override void DisposeDisplayData()
        {
            lock(this)
            {
                base.DisposeDisplayData();
                if(_interpolatedBitmap != null)
                {
                    _interpolatedBitmap.Dispose();
                    _interpolatedBitmap = null;
                }
                if(_destinationBitmap != null)
                {
                    _destinationBitmap.Dispose();
                    _destinationBitmap = null;
                }
            }
        }

        /// <summary>
        /// Keeps the current bitmap and reports dataChanged false when its size already equals
        /// DataRect; otherwise it replaces the bitmap. The no-manipulation bitmap has the whole
        /// DicomImage size, so it passes the reuse test only when DataRect has that size too.
        /// </summary>
        protected override void AllocateResources(IGraphicsRenderer g, DisplayImage imageDisplayData, Rectangle destinationRect, out bool dataChanged)
        {
            if(_interpolatedBitmap != null && (imageDisplayData.DataRect.Size == _interpolatedBitmap.Size))
            {
                dataChanged = false;
                return;
            }

            dataChanged = true;

            if (_interpolatedBitmap != null)
                _interpolatedBitmap.Dispose();

            Size imageSize = imageDisplayData.DataRect.Size;
            if (DicomImage.IsColorImage)
                _interpolatedBitmap = new Bitmap(imageSize.Width, imageSize.Height, PixelFormat.Format24bppRgb);
            else if (!_allowBitmapManipulation)
                _interpolatedBitmap = new Bitmap(DicomImage.Width, DicomImage.Height, PixelFormat.Format24bppRgb);
            else
            {
                _interpolatedBitmap = new Bitmap(imageSize.Width, imageSize.Height, PixelFormat.Format8bppIndexed);
                // Palette returns a copy, so the edited copy is assigned back for the entries to
                // take effect; entries past NumShadesOfGray keep their defaults.
                ColorPalette imagePalette = _interpolatedBitmap.Palette;
                for (int i = 0; i < NumShadesOfGray; i++)
                {
                    imagePalette.Entries[i] = Color.FromArgb(i, i, i);
                }
                _interpolatedBitmap.Palette = imagePalette;
            }
        }

        protected override unsafe void FillResourcePixels(DisplayImage imageDisplayData)
        {
            // Together these checks require DataRect to fit both the destination bitmap and the
            // source image.
            if (imageDisplayData.DataRect.Size.Width > _interpolatedBitmap.Width
                || imageDisplayData.DataRect.Size.Height > _interpolatedBitmap.Height)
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

            // Without bitmap manipulation, ImageData is treated as an encoded image stream,
            // decoded, and scaled from SourceRect into the whole bitmap.
            if (!_allowBitmapManipulation)
            {
                using (Graphics g = Graphics.FromImage(_interpolatedBitmap))
                {
                    Image ImageData = Image.FromStream(new MemoryStream(imageDisplayData.ImageData));
                    g.DrawImage(ImageData, new Rectangle(Point.Empty, _interpolatedBitmap.Size),
                        imageDisplayData.SourceRect, GraphicsUnit.Pixel);
                }
                return;
            }

            // Bytes per pixel match the interpolated depths: 3 for colour, 2 above 8 bits,
            // otherwise 1; the length check covers the full ImageSize.
            Int32 bytesPerPixel = DicomImage.IsColorImage ? 3 : (DicomImage.BPP > 8 ? 2 : 1);
            if (imageDisplayData.DataRect.X < 0 || imageDisplayData.DataRect.Y < 0
                || imageDisplayData.ImageData == null
                || (Int64)imageDisplayData.ImageSize.Width * imageDisplayData.ImageSize.Height * bytesPerPixel > imageDisplayData.ImageData.Length)
            {
                throw new Exception("Image Data is smaller than the image size");
            }

            BitmapData imageData = _interpolatedBitmap.LockBits(
                new Rectangle(0, 0, _interpolatedBitmap.Width, _interpolatedBitmap.Height),
                ImageLockMode.WriteOnly, _interpolatedBitmap.PixelFormat);
            try
            {
                if (DicomImage.IsColorImage)
                {
                    Int32 iW = imageDisplayData.ImageSize.Width;
                    Size drSize = imageDisplayData.DataRect.Size;
                    Byte* pDst = (Byte*)imageData.Scan0.ToPointer();
                    // Destination rows are Stride bytes apart, which includes GDI+ row padding,
                    // while source rows are packed at iW pixels.
                    Int32 ls = imageData.Stride;
                    fixed (Byte* pSrc = imageDisplayData.ImageData)
                    {
                        Byte* pSrc8 = pSrc;
                        Byte red = 0;
                        Byte green = 0;
                        Byte blue = 0;
                        Int32 sy = imageDisplayData.DataRect.Y;

                        for (Int32 oy = 0; oy < drSize.Height; oy++)
                        {
                            Int32 sx = imageDisplayData.DataRect.X;
                            for (Int32 ox = 0; ox < drSize.Width; ox++)
                            {
                                const Int32 RGB = 3;
                                Int32 ox3 = ox * RGB;
                                Int32 sx3 = sx * RGB;
                                red = pSrc8[sy * iW * RGB + sx3];
                                green = pSrc8[sy * iW * RGB + sx3 + 1];
                                blue = pSrc8[sy * iW * RGB + sx3 + 2];
                                // The red, green and blue variables are reused for hue, saturation
                                // and value; only value goes through LUT, so contrast changes
                                // leave the hue alone.
                                DicomImage.RGBToHSV(red, green, blue, out red, out green, out blue);
                                blue = LUT[blue];
                                DicomImage.HSVToRGB(red, green, blue, out red, out green, out blue);

                                // Format24bppRgb stores each pixel as blue, green, red in memory,
                                // hence the reversed write order.
                                pDst[oy * ls + ox3] = blue;
                                pDst[oy * ls + ox3 + 1] = green;
                                pDst[oy * ls + ox3 + 2] = red;
                                sx++;
                            }
                            sy++;
                        }
                    }
                }
                else
                {
                    Int32 iW = imageDisplayData.ImageSize.Width;
                    Size drSize = imageDisplayData.DataRect.Size;
                    Byte* pDst = (Byte*)(imageData.Scan0.ToPointer());
                    int ls = imageData.Stride;
                    fixed (Byte* pImage = imageDisplayData.ImageData)
                    {
                        if (DicomImage.BPP > 8)
                        {
                            UInt16* pm = (UInt16*)pImage;
                            Int32 sy = imageDisplayData.DataRect.Y;
                            for (Int32 oy = 0; oy < drSize.Height; oy++)
                            {
                                Int32 sx = imageDisplayData.DataRect.X;
                                for (Int32 ox = 0; ox < drSize.Width; ox++)
                                {
                                    // The source index counts 16-bit samples: with DataRect at
                                    // (10, 5) and iW 100, the first read is sample 510.
                                    pDst[oy * ls + ox] = LUT[pm[sy * iW + sx]];
                                    sx++;
                                }
                                sy++;
                            }
                        }
                        else
                        {
                            Byte* pm = pImage;
                            Int32 sy = imageDisplayData.DataRect.Y;
                            for (Int32 oy = 0; oy < drSize.Height; oy++)
                            {
                                Int32 sx = imageDisplayData.DataRect.X;
                                for (Int32 ox = 0; ox < drSize.Width; ox++)
                                {
                                    pDst[oy * ls + ox] = LUT[pm[sy * iW + sx]];
                                    sx++;
                                }
                                sy++;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs in finally so the bitmap is not left locked after an exception.
                _interpolatedBitmap.UnlockBits(imageData);
            }
        }

        protected override void PrepareResourceForDrawing(IGraphicsRenderer renderer, Size destinationSize)
        {
            _destinationBitmap = _interpolatedBitmap;
        }

        /// <summary>
        /// A colour map, used only when colourizing is on, takes precedence over the highlight map;
        /// with neither, the bitmap is drawn plainly from srcRect into destinationRect.
        /// </summary>
        protected override void DoDraw(IGraphicsRenderer renderer, Rectangle destinationRect, Rectangle srcRect)
        {
            if (_colorize && (_colorMap != null))
                renderer.DrawImage(_destinationBitmap, destinationRect,
                    srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height,
                    GraphicsUnit.Pixel, _colorMap);
            else if (_highlightMap != null)
                renderer.DrawImage(_destinationBitmap, destinationRect,
                    srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height,
                    GraphicsUnit.Pixel, _highlightMap);
            else
                renderer.DrawImage(_destinationBitmap, destinationRect,
                    srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height,
                    GraphicsUnit.Pixel);
        }
    }
}
