/*
 * Renders grayscale DICOM images through Win32 GDI. The static constructor builds one logical gray
 * palette that all instances share. Each instance keeps an unmanaged BITMAPINFO header with an
 * identity index table, and AllocateResources uses it to create a palette-indexed DIB section
 * selected into a memory device context. FillResourcePixels maps each interpolated source sample
 * through LUT into that DIB's 8-bit rows, and DoDraw selects the palette into the target context
 * and BitBlts the memory DC onto it. The header, DIB and memory DC belong to the instance and are
 * freed in DisposeDisplayData under a lock on the instance; color images are rejected in the
 * constructor and in both resource methods.
 */
using System;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Matrix = System.Drawing.Drawing2D.Matrix;
using Win32 = Meltavex.Libraries.Dicom.Win32;

using Meltavex.PACS.Graphics;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    #region GdiDicomImageView

    /// <summary> Implements a DicomImageView using the Win32 GDI32 API </summary>
    public class GdiDicomImageView : DicomImageView
    {
        /// <summary>
        /// Logical gray palette shared by every instance; it is created once in the static
        /// constructor and selected into each target DC before a DIB is created or drawn.
        /// </summary>
        static IntPtr HPalette = IntPtr.Zero;


        // Windows structures used by GDI API
        #region structures

        private struct BitmapInfoHeader
        {
            /// <summary>
            /// Field order and types follow the Win32 BITMAPINFOHEADER layout (40 bytes) because
            /// the struct is written straight into unmanaged memory that CreateDIBSection reads;
            /// reordering fields changes what GDI sees.
            /// </summary>
            public int biSize;
            public int biWidth;
            public int biHeight;
            public UInt16 biPlanes;
            public UInt16 biBitCount;
            public int biCompression;
            public int biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public int biClrUsed;
            public int biClrImportant;

            /// <summary>
            /// The int argument is not used; this constructor only zeroes every field.
            /// </summary>
            public BitmapInfoHeader(int i)
            {
                biSize = 0;
                biWidth = 0;
                biHeight = 0;
                biPlanes = 0;
                biBitCount = 0;
                biCompression = 0;
                biSizeImage = 0;
                biXPelsPerMeter = 0;
                biYPelsPerMeter = 0;
                biClrUsed = 0;
                biClrImportant = 0;
            }
        }

        #endregion

        #region Member Variables

        IntPtr _bitmapInfo = IntPtr.Zero;      // pointer to a BitmapInfoHeader structure
        IntPtr _memoryDC = IntPtr.Zero;        // pointer to a Win32 device context for the bitmap
        /// <summary>
        /// DIB section handle created in AllocateResources; it stays selected into _memoryDC so
        /// DoDraw can copy from it.
        /// </summary>
        IntPtr _hbitmap = IntPtr.Zero;
        /// <summary>
        /// Pixel pointer returned by CreateDIBSection; it belongs to _hbitmap and is invalid once
        /// that bitmap is deleted.
        /// </summary>
        IntPtr _bitmapData = IntPtr.Zero;

        #endregion


        #region Constructor

        /// <summary> Construct a win32 DicomImageView object from an ImageDicomFileDocumentViewModel </summary>
        public GdiDicomImageView(ImageDicomFileDocumentViewModel image, int frameNumber, bool throwException)
            : base(image, frameNumber, throwException)
        {
            // Only monochrome data fits here because the DIB is 8-bit and palette-indexed against
            // the gray palette.
            if (image.IsColorImage)
                throw new NotSupportedException("Color images must use the GdiPlusDicomImageView");

            // The header buffer is allocated and filled once here; later allocations only patch
            // width and height.
            CreateBitmapInfoStruct();
        }

        static GdiDicomImageView()
        {
            // On an 8-bit display the palette has 236 gray entries, otherwise 256; this count
            // sizes both the logical palette and each instance's index table.
            NumShadesOfGray = Using8BitDisplay ? 236 : 256;

            // Create the palette for this class
            byte[] buffer = new byte[4 + NumShadesOfGray * 4];       // space for the logical palette info and entries for the palette

            // Layout is two 16-bit header words, a version and then the entry count, followed by
            // four bytes per entry: red, green, blue and a flags byte. With 256 shades this is 4 +
            // 1024 = 1028 bytes.
            using (MemoryStream ms = new MemoryStream(buffer, 0, buffer.Length, true, true))
            using (BinaryWriter sw = new BinaryWriter(ms, System.Text.Encoding.ASCII))
            {
                // Header
                sw.Write((UInt16)0x300);
                sw.Write((UInt16)NumShadesOfGray);

                // Entry i is the gray (i, i, i), so palette index and gray level coincide.
                for (int i = 0; i < NumShadesOfGray; i++)
                {
                    sw.Write((byte)i);     // Red
                    sw.Write((byte)i);     // Green
                    sw.Write((byte)i);     // Blue
                    sw.Write((byte)0x04);
                }
            }

            unsafe
            {
                // The buffer is pinned so its address stays fixed while CreatePalette reads it.
                fixed (byte* pData = buffer)
                {
                    HPalette = Win32.CreatePalette(new IntPtr(pData));
                }
            }

            // Throwing here surfaces as a TypeInitializationException on first use of the type,
            // and the type stays unusable for the rest of the process.
            if (HPalette == IntPtr.Zero)
                throw new ApplicationException("Unable to create the monochrome palette.");
        }

	    #endregion
	    

        #region BitmapInfoStruct / Manipulation methods

        /// <summary> Create the bitmap structure for Win32 </summary>
        unsafe void CreateBitmapInfoStruct()
        {
            // Allocated only when absent: the header plus one 16-bit palette index per shade, e.g.
            // 40 + 256 * 2 = 552 bytes.
            if (_bitmapInfo == IntPtr.Zero)
                _bitmapInfo = Marshal.AllocHGlobal(sizeof(BitmapInfoHeader) + NumShadesOfGray * 2);

            byte* pBase = (byte*)(IntPtr)_bitmapInfo;
            BitmapInfoHeader* pBitmapInfo = (BitmapInfoHeader*)pBase;

            // Info Header
            pBitmapInfo->biSize = sizeof(BitmapInfoHeader);
            pBitmapInfo->biPlanes = 1;
            // 8 bits per pixel with no compression, so each pixel byte is a color-table index.
            pBitmapInfo->biBitCount = 8;
            pBitmapInfo->biCompression = (int)0;
            pBitmapInfo->biSizeImage = 0;
            pBitmapInfo->biXPelsPerMeter = 0;
            pBitmapInfo->biYPelsPerMeter = 0;
            // biClrUsed tells GDI how many color-table entries follow the header.
            pBitmapInfo->biClrUsed = NumShadesOfGray;
            pBitmapInfo->biClrImportant = 0;

            // Color Info
            UInt16* palEntries = (UInt16*)(pBase + sizeof(BitmapInfoHeader));

            // Because the DIB is created with DIB_PAL_COLORS, the table holds indices into the
            // selected logical palette; writing 0..N-1 makes pixel value v show palette entry v,
            // which is gray v.
            for (int i = 0; i < NumShadesOfGray; i++)
                *palEntries++ = (UInt16)i;
        }


        /// <summary> Set the size of the information in the BitmapInfoStruct </summary>
        unsafe void SetBitmapInfoSize(int width, int height)
        {
            byte* pBase = (byte*)(IntPtr)_bitmapInfo;
            BitmapInfoHeader* pBitmapInfo = (BitmapInfoHeader*)pBase;
            // Called before each CreateDIBSection so the new DIB matches the DataRect size;
            // FillResourcePixels relies on the top-down order by writing row y at offset y *
            // stride.
            pBitmapInfo->biWidth = width;
            pBitmapInfo->biHeight = -height;    // use top-down image orientation
        }

        #endregion

        #region Overriden Base Class methods

        protected override bool DisplaySurfaceLoaded
        {
            get { return false; }
        }


        /// <summary> Cleanup system resources </summary>
        public override void Dispose()
        {
            // Display data is released before the base dispose, under the same lock
            // DisposeDisplayData takes again, which works because Monitor locks are reentrant.
            lock (this)
            {
                DisposeDisplayData();
                base.Dispose();
            }
        }


        /// <summary> Cleanup system resources </summary>
        protected override void DisposeDisplayData()
        {
            lock (this)
            {
                if (_bitmapInfo != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(_bitmapInfo);
                    _bitmapInfo = IntPtr.Zero;
                }

                // The memory DC is deleted before the bitmap because GDI will not delete a bitmap
                // that is still selected into a DC.
                if (_memoryDC != IntPtr.Zero)
                {
                    Win32.DeleteDC(_memoryDC);
                    _memoryDC = IntPtr.Zero;
                }

                if (_hbitmap != IntPtr.Zero)
                {
                    Win32.DeleteObject(_hbitmap);
                    _hbitmap = IntPtr.Zero;
                    // The pixel pointer belongs to the DIB section, so it is cleared together with
                    // it.
                    _bitmapData = IntPtr.Zero;
                }

                base.DisposeDisplayData();
            }
        }


        /// <summary>  
        /// Process a subtract instruction: this image minus the references image 
        /// </summary>
        public override void Subtract(IDicomImageView reference)
        {
            // References that are not a DicomImageView are ignored.
            if (reference is DicomImageView)
                Subtract_Obsolete(reference as DicomImageView);
        }

        /// <summary> Allocate resources for the display data </summary>
        protected override unsafe void AllocateResources(IGraphicsRenderer g, DisplayImage imageDisplayData, out bool dataChanged)
        {
            Size size = imageDisplayData.DataRect.Size;

            if (DicomImage.IsColorImage)
                throw new NotSupportedException("Color images must use the GdiPlusDicomImageView");
            
            // A new DIB is created on every call, so the data is always reported as changed.
            dataChanged = true;

            SetBitmapInfoSize(size.Width, size.Height);

            // The previous DIB handle is released before its replacement is created.
            if (_hbitmap != IntPtr.Zero)
                Win32.DeleteObject(_hbitmap);

            byte* pBase = (byte*)(IntPtr)_bitmapInfo;
            IntPtr hdc = g.GetHdc();

            try
            {
                // The gray palette must be selected and realized in this DC first, because with
                // DIB_PAL_COLORS the index table is resolved against the DC's logical palette.
                Win32.SelectPalette(hdc, HPalette, false);
                Win32.RealizePalette(hdc);

                // CreateDIBSection reads size and color table from the header and writes the new
                // pixel pointer into _bitmapData.
                _hbitmap = Win32.CreateDIBSection(hdc, new IntPtr(pBase), 1u /* DIB_PAL_COLORS */, ref _bitmapData, IntPtr.Zero, 0);

                if (_hbitmap == IntPtr.Zero)
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());

                // The memory DC is created once and reused across allocations.
                if (_memoryDC == IntPtr.Zero)
                {
                    _memoryDC = Win32.CreateCompatibleDC(hdc);

                    if (_memoryDC == IntPtr.Zero)
                        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }

                // The DIB must be selected into the memory DC because DoDraw's BitBlt copies from
                // that DC.
                Win32.SelectObject(_memoryDC, _hbitmap);
            }
            finally
            {
                // The HDC is released in finally so the renderer is usable again even when
                // creation throws.
                g.ReleaseHdc(hdc);
            }
        }

        /// <summary> Copy the display data into the device context </summary>
        protected override unsafe void FillResourcePixels(DisplayImage imageDisplayData)
        {
            if (DicomImage.IsColorImage)
                throw new NotSupportedException("Color images must use the GdiPlusDicomImageView");

            // When bitmap manipulation is not allowed, the DIB is left as allocated.
            if (!_allowBitmapManipulation)
                return;
            
            // create a bitmap using the display data

            int width = imageDisplayData.DataRect.Width;
            int height = imageDisplayData.DataRect.Height;

            byte* dstPix = (byte*)(IntPtr)_bitmapData;
            // DIB rows are padded to a multiple of 4 bytes: width 101 gives (4 - 1) & 3 = 3 extra,
            // so 104, while width 100 stays 100.
            int stride = width + (4 - (width & 3) & 3);

            // More than 8 allocated bits means the interpolated buffer holds 16-bit samples; each
            // is used as an index into LUT, which must cover every sample value present.
            if (((DicomFileDocument)DicomImage.Model).GetIOD<Meltavex.Common.DicomData.Iod.ImagePixelModuleIOD>().BitsAllocated > 8)
            {
                // Calculate the LUT value
                // Stretch the image to the destination size
                ushort* srcPix = (ushort*)((IntPtr)_interpolatedImage);
                for (int y = 0; y < imageDisplayData.DataRect.Height; y++)
                {
                    // The row start is recomputed from the stride, which skips padding bytes,
                    // while the source pointer advances continuously because the interpolated
                    // buffer has no row padding.
                    byte* dstLine = ((byte*)(IntPtr)_bitmapData) + y * stride;

                    for (int x = 0; x < imageDisplayData.DataRect.Width; x++)
                    {
                        // converted to an 8-bit LUT value - for display
                        *dstLine++ = LUT[*srcPix++]; 
                    }

                }
                return;
            }

            // 8-bit and less data - no conversion required

            // Stretch the image to the destination size
            byte* srcPix8 = (byte*)((IntPtr)_interpolatedImage);
            // Same walk for one-byte samples; the source is read as width × height consecutive
            // bytes.
            for (int y = 0; y < imageDisplayData.DataRect.Height; y++)
            {
                byte* dstLine = ((byte*)(IntPtr)_bitmapData) + y * stride;

                for (int x = 0; x < imageDisplayData.DataRect.Width; x++)
                {
                    // converted to an 8-bit LUT value - for display
                    *dstLine++ = LUT[*srcPix8++];
                }
            }
        }

        /// <summary> Prepare for rendering </summary>
        protected override void PrepareResourceForDrawing(IGraphicsRenderer g, Size destinationSize)
        {
            // nop
        }

        /// <summary> Render the bitmap </summary>
        protected override void DoDraw(IGraphicsRenderer g, Rectangle imageRect, Rectangle sourceRect, Matrix renderTransform)
        {
            // Nothing is drawn when the palette handle is missing.
            if (HPalette != IntPtr.Zero)
            {
                IntPtr hdc = g.GetHdc();
                try
                {
                    Win32.SelectPalette(hdc, HPalette, false);
                    Win32.RealizePalette(hdc);
                    // Copies imageRect.Width × imageRect.Height pixels from the memory DC to the
                    // target DC's origin; the rectangles' positions and renderTransform are not
                    // applied here.
                    Win32.BitBlt(hdc, 0, 0, imageRect.Width, imageRect.Height, _memoryDC, 0, 0, Win32.TernaryRasterOperations.SRCCOPY);
                }
                finally
                {
                    g.ReleaseHdc(hdc);
                }
            }
        }

        #endregion
    }

    #endregion // GdiDicomImageView Class
}
