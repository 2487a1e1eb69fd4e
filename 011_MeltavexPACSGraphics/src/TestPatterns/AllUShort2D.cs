/*
 * Test pattern over a fixed 256 by 256 region of unsigned 16-bit pixels where each pixel holds x +
 * 256 * y, so a full fill holds every ushort value from 0 to 65535 exactly once; Fill writes the
 * raw bytes row by row, and GetPixelValue gives the same value for a single pixel.
 */
using System;

namespace Meltavex.PACS.Graphics.TestPatterns
{

    public class AllUShort2D : PatternBase
    {

        // ///////////////////////////////////////////////////////////////////
        public AllUShort2D() :
            base(new PixelRegion(256, 256, PixelType.UnsignedShort))
        {

        }

        // ///////////////////////////////////////////////////////////////////
        public override void Fill(IPixelDestination destination) {
            PixelRegion pixelRegionIntersection = 
                PixelRegion.FromIntersection(PixelRegion, destination.PixelRegion);
            if (pixelRegionIntersection.IsEmpty) {
                return;
            }
            // This check runs only after the empty-intersection return, so a destination of
            // another type that doesn't overlap is left alone without an error.
            if (destination.PixelRegion.PixelType != PixelType.UnsignedShort) {
                throw new Exception("Unexpected pixel type.");
            }
            int xStreamLength = (pixelRegionIntersection.X2 - pixelRegionIntersection.X1);
            byte[] buffer            = new byte[2*xStreamLength];
            for (int y = pixelRegionIntersection.Y1; y < pixelRegionIntersection.Y2; y++) {
                for (int streamOffset = 0; streamOffset < xStreamLength; streamOffset++) {
                    // The low byte is stored first: at x = 3, y = 1 the value is 259 (0x0103),
                    // written as the bytes 0x03 then 0x01.
                    ushort data = (ushort) ((pixelRegionIntersection.X1 + streamOffset) + (256 * y));
                    buffer[2 * streamOffset] = (byte)(data & 0x00FF);
                    buffer[2 * streamOffset + 1] = (byte)((data & 0xFF00) >> 8);
                }
                destination.Seek(pixelRegionIntersection.X1, y);
                destination.Write(buffer, 0, buffer.Length);
            }
        }

        public override void GetPixelValue(int x, int y, int z, out PixelValue pv) {
          GetPixelValue(x, y, out pv);
        }

        // ///////////////////////////////////////////////////////////////////
        public override void GetPixelValue(int x, int y, out PixelValue pv) {
          // The cast wraps for coordinates outside the region: (0, 256) gives 65536, which is
          // stored as 0.
          PixelValue.SetUShort((ushort) (x + 256 * y), out pv);
        }
    }
}
