/*
 * Draws grayscale DICOM frames through native GDI. A static constructor creates one gray logical
 * palette shared by all instances. Each instance keeps a BITMAPINFO whose colour table indexes
 * that palette. AllocateResources creates a top-down 8-bit DIB section, selected into a reused
 * memory DC; FillResourcePixels maps interpolated samples through LUT into the section's bits;
 * DoDraw realizes the palette on the target DC and BitBlts the memory DC onto it. Colour images
 * are rejected, and disposal frees the header block, DC and bitmap under a lock.
 */
using System;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;

namespace Meltavex.Libraries.Dicom
{
    public class GdiDicomImageView : DicomImageView
    {
        /// <summary>
        /// Unmanaged BITMAPINFO block: a header followed by NumShadesOfGray 16-bit palette indexes,
        /// built in the constructor and given its dimensions per frame.
        /// </summary>
        private IntPtr _pGdiBitmapInfo = IntPtr.Zero;
        /// <summary>
        /// Memory DC created on the first AllocateResources and reused; the current DIB section is
        /// selected into it for BitBlt.
        /// </summary>
        private IntPtr _pGdiDC = IntPtr.Zero;
        private IntPtr _pGdiBitmap = IntPtr.Zero;
        /// <summary>
        /// Pixel memory of the DIB section, owned by _pGdiBitmap.
        /// </summary>
        private IntPtr _pGdiBits = IntPtr.Zero;
        /// <summary>
        /// Gray palette shared by every instance and created once by the static constructor.
        /// </summary>
        private static IntPtr _hGdiPalette = IntPtr.Zero;

        public GdiDicomImageView(DicomImage image, int frameNumber, bool throwException)
            : base(image, frameNumber, throwException)
        {
            // Only grayscale is handled, since each pixel is written as a single palette index.
            if (image.IsColorImage)
                throw new NotSupportedException(Strings.GdiDicomImageView0001);

            this.BuildBitmapInfo();
        }

        public override void Dispose()
        {
            lock (this)
            {
                DisposeDisplayData();
                base.Dispose();
            }
        }

        /// <summary>
        /// _pGdiBits is cleared along with the bitmap but never freed on its own, because the DIB
        /// section owns that memory.
        /// </summary>
        protected override void DisposeDisplayData()
        {
            lock (this)
            {
                if (_pGdiBitmapInfo != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(_pGdiBitmapInfo);
                    _pGdiBitmapInfo = IntPtr.Zero;
                }
                if (_pGdiDC != IntPtr.Zero)
                {
                    Win32.DeleteDC(_pGdiDC);
                    _pGdiDC = IntPtr.Zero;
                }
                if (_pGdiBitmap != IntPtr.Zero)
                {
                    Win32.DeleteObject(_pGdiBitmap);
                    _pGdiBitmap = IntPtr.Zero;
                    _pGdiBits = IntPtr.Zero;
                }
                base.DisposeDisplayData();
            }
        }

        /// <summary>
        /// Builds a LOGPALETTE in memory: a version word, an entry-count word, then four bytes per
        /// entry, with gray level i in all three colour bytes plus a flag byte.
        /// </summary>
        static unsafe GdiDicomImageView()
        {
            NumShadesOfGray = Using8BitDisplay ? 236 : 256;

            // 4 bytes for the header, followed by 4 bytes for *each* shade
            Byte[] grayScaleColorTableBytes = new Byte[4 + (NumShadesOfGray * 4)];
            using (MemoryStream writeStream = new MemoryStream(grayScaleColorTableBytes, 0, grayScaleColorTableBytes.Length, true, true))
            {
                using (BinaryWriter writer = new BinaryWriter(writeStream, System.Text.Encoding.ASCII))
                {
                    const UInt16 DIB_VERSION = 0x0300;
                    writer.Write(DIB_VERSION);
                    writer.Write((UInt16)NumShadesOfGray);
                    for (UInt16 i = 0; i < NumShadesOfGray; i++)
                    {
                        writer.Write((Byte)i);		// Blue
                        writer.Write((Byte)i);		// Green
                        writer.Write((Byte)i);		// Red
                        writer.Write((Byte)0x04);	// reserved - always use PC_RESERVED

                    }
                }
            }

            unsafe
            {
                fixed (Byte* pLogPalette = grayScaleColorTableBytes)
                    _hGdiPalette = Win32.CreatePalette(new IntPtr(pLogPalette));
            }
            // An exception here aborts type initialisation, so any later use of the class fails as
            // well.
            if (_hGdiPalette == IntPtr.Zero)
                throw new ApplicationException(Strings.GdiDicomImageView0002);
        }

        /// <summary>
        /// With DIB_PAL_COLORS, the colour table holds 16-bit indexes into the palette realized in
        /// the DC. Entry i points at gray palette entry i, so pixel value v shows gray level v.
        /// AllocHGlobal does not zero memory, so Width and Height hold no meaningful value until
        /// SetBitmapInfoSizes runs.
        /// </summary>
        private unsafe void BuildBitmapInfo()
        {
            if (_pGdiBitmapInfo == IntPtr.Zero)
                _pGdiBitmapInfo = Marshal.AllocHGlobal(sizeof(BitmapInfoHeader) + NumShadesOfGray * sizeof(UInt16));

            Byte* pBytes = (Byte*)_pGdiBitmapInfo;
            BitmapInfoHeader* pInfoHdr = (BitmapInfoHeader*)pBytes;
            pInfoHdr->Size = sizeof(BitmapInfoHeader);
            pInfoHdr->Planes = 1;
            // 8 bits per pixel, uncompressed (BI_RGB), with ClrUsed limiting the colour table to
            // the gray shades.
            pInfoHdr->BitCount = 8;
            pInfoHdr->Compression = 0;
            pInfoHdr->SizeImage = 0;
            pInfoHdr->XPelsPerMeter = 0;
            pInfoHdr->YPelsPerMeter = 0;
            pInfoHdr->ClrUsed = NumShadesOfGray;
            pInfoHdr->ClrImportant = 0;

            UInt16* pColors = (UInt16*)(pBytes + sizeof(BitmapInfoHeader));
            for (UInt16 i = 0; i < NumShadesOfGray; i++)
                *pColors++ = i;
        }

        /// <summary>
        /// A negative height makes the DIB top-down, so row 0 is the top row, matching the order in
        /// which FillResourcePixels writes rows.
        /// </summary>
        private unsafe void SetBitmapInfoSizes(Int32 width, Int32 height)
        {
            Byte* pBytes = (Byte*)_pGdiBitmapInfo;
            BitmapInfoHeader* pInfoHdr = (BitmapInfoHeader*)pBytes;
            pInfoHdr->Width = width;
            pInfoHdr->Height = -height;
        }

        /// <summary>
        /// Always replaces any previous DIB section and reports dataChanged. The shared palette is
        /// selected and realized in the screen DC first, because a DIB_PAL_COLORS colour table is
        /// resolved against that DC's palette when the section is created.
        /// </summary>
        protected override unsafe void AllocateResources(IGraphicsRenderer g, DisplayImage imageDisplayData, Rectangle destinationRect, out Boolean dataChanged)
        {
            Size imageSize = imageDisplayData.DataRect.Size;

            if (DicomImage.IsColorImage)
                throw new NotSupportedException(Strings.GdiDicomImageView0005);

            dataChanged = true;
            this.SetBitmapInfoSizes(imageSize.Width, imageSize.Height);
            if (_pGdiBitmap != IntPtr.Zero)
                Win32.DeleteObject(_pGdiBitmap);

            Byte* pBytes = (Byte*)_pGdiBitmapInfo;
            IntPtr hScreenDC = g.GetHdc();
            try
            {
                const UInt32 DIB_PAL_COLORS = 1;
                Win32.SelectPalette(hScreenDC, _hGdiPalette, false);
                Win32.RealizePalette(hScreenDC);
                _pGdiBitmap = Win32.CreateDIBSection(hScreenDC, new IntPtr(pBytes),
                    DIB_PAL_COLORS, ref _pGdiBits, IntPtr.Zero, 0);

                // We could not create this Dib - something is really wrong
                if (_pGdiBitmap == IntPtr.Zero)
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());

                // The memory DC is compatible with the screen DC and kept across calls; only the
                // bitmap selected into it changes.
                if (_pGdiDC == IntPtr.Zero)
                {
                    _pGdiDC = Win32.CreateCompatibleDC(hScreenDC);
                    if (_pGdiDC == IntPtr.Zero)
                        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
                Win32.SelectObject(_pGdiDC, _pGdiBitmap);
            }
            finally
            {
                // Released in finally, so the renderer's HDC is handed back even when creation
                // throws.
                g.ReleaseHdc(hScreenDC);
            }
        }

        /// <summary>
        /// Maps each interpolated sample through LUT into the DIB bits, and does nothing when
        /// bitmap manipulation is not allowed.
        /// </summary>
        protected override unsafe void FillResourcePixels(DisplayImage imageDisplayData)
        {
            if (DicomImage.IsColorImage)
                throw new NotSupportedException(Strings.GdiDicomImageView0006);

            if (!_allowBitmapManipulation)
                return;
            Int32 dRW = imageDisplayData.DataRect.Width;
            Int32 dRH = imageDisplayData.DataRect.Height;
            Byte* bits = (Byte*)_pGdiBits;
            // DIB rows are padded to a multiple of 4 bytes. Width 10 gives (4 - 2) & 3 = 2 extra
            // bytes, so 12; width 8 gives (4 - 0) & 3 = 0, so 8.
            Int32 nPixels = (imageDisplayData.DataRect.Width + (4 - (imageDisplayData.DataRect.Width & 3) & 3));

            if (DicomImage.BPP > 8)
            {
                // Interpolated samples are packed with no row padding and read in order; 16-bit
                // values index LUT directly, so LUT must cover their full range.
                UInt16* pm = (UInt16*)_interpolatedImage;
                for (Int32 yy = 0; yy < imageDisplayData.DataRect.Height; yy++)
                {
                    Byte* dest = (Byte*)_pGdiBits + yy * nPixels;
                    for (Int32 xx = 0; xx < imageDisplayData.DataRect.Width; xx++)
                    {
                        *dest++ = LUT[*pm++];
                    }
                }
            }
            else
            {
                Byte* pm = (Byte*)_interpolatedImage;
                for (Int32 yy = 0; yy < imageDisplayData.DataRect.Height; yy++)
                {
                    Byte* dest = (Byte*)_pGdiBits + yy * nPixels;
                    for (Int32 xx = 0; xx < imageDisplayData.DataRect.Width; xx++)
                    {
                        *dest++ = LUT[*pm++];
                    }
                }
            }
        }

        protected override void PrepareResourceForDrawing(IGraphicsRenderer g, Size destinationSize)
        {
            // Nothing to do here with native GDI calls
            return;
        }

        /// <summary>
        /// Reselects the palette so the indexes map to the gray shades, then copies imageRect's
        /// width and height from the memory DC's origin to the target DC's origin.
        /// </summary>
        protected override void DoDraw(IGraphicsRenderer g, Rectangle imageRect, Rectangle sourceRect)
        {

            if (_hGdiPalette != IntPtr.Zero)
            {
                IntPtr hScreenDC = g.GetHdc();
                try
                {
                    Win32.SelectPalette(hScreenDC, _hGdiPalette, false);
                    Win32.RealizePalette(hScreenDC);
                    Win32.BitBlt(hScreenDC, 0, 0, imageRect.Width, imageRect.Height,
                        _pGdiDC, 0, 0, Win32.TernaryRasterOperations.SRCCOPY);
                }
                finally
                {
                    g.ReleaseHdc(hScreenDC);
                }
            }
        }

        /// <summary>
        /// Field order and sizes follow the Win32 BITMAPINFOHEADER layout of 40 bytes, which sizeof
        /// and CreateDIBSection rely on.
        /// </summary>
        private struct BitmapInfoHeader
        {
            public Int32 Size;
            public Int32 Width;
            public Int32 Height;
            public UInt16 Planes;
            public UInt16 BitCount;
            public Int32 Compression;
            public Int32 SizeImage;
            public Int32 XPelsPerMeter;
            public Int32 YPelsPerMeter;
            public Int32 ClrUsed;
            public Int32 ClrImportant;

            public BitmapInfoHeader(Int32 ignored)
            {
                Size = 0;
                Width = 0;
                Height = 0;
                Planes = 0;
                BitCount = 0;
                Compression = 0;
                SizeImage = 0;
                XPelsPerMeter = 0;
                YPelsPerMeter = 0;
                ClrUsed = 0;
                ClrImportant = 0;
            }
        }
    }
}
