/*
 * Checkerboard of two colors with square checks of _checkSize pixels that alternate along x, y and
 * z; the color at a pixel comes from the parity of the sum of its coordinates, each divided by the
 * check size. Fill builds one row of colors once and reuses it for every row, starting either at
 * its beginning or one check further in to flip the phase.
 */
namespace Meltavex.PACS.Graphics.TestPatterns
{
    public class CheckerboardPattern : PatternBase
    {
        protected PixelValue _aColor;
        protected PixelValue _bColor;
        /// <summary>
        /// Must be nonzero, because every parity test divides by it; zero throws
        /// DivideByZeroException.
        /// </summary>
        protected int        _checkSize;

        // ///////////////////////////////////////////////////////////////////
        public CheckerboardPattern(PixelRegion pixelRegion, PixelValue aColor, PixelValue bColor, int checkSize)
            : base(pixelRegion)
        {
            _aColor   = aColor;
            _bColor   = bColor;
            _checkSize = checkSize;
        }

        // ///////////////////////////////////////////////////////////////////
        public CheckerboardPattern(PixelRegion pixelRegion, PixelValue aColor, PixelValue bColor) :
            base(pixelRegion)
        {
            _aColor = aColor;
            _bColor = bColor;
            _checkSize = 1;
        }

        public override void Fill(IPixelDestination destination) {
            PixelRegion pixelRegionIntersection = PixelRegion.FromIntersection(PixelRegion, destination.PixelRegion);
            if (pixelRegionIntersection.IsEmpty) {
                return;
            }

            PixelType pixelType = destination.PixelRegion.PixelType;
            int bytesPerPixel = Util.PixelSize(pixelType);

            // XStreamLength is the length of a row segment in bytes.
            int xStreamLength = pixelRegionIntersection.Width   * bytesPerPixel;

            // XCheckLength is the length of a check "segment" in bytes.
            int xCheckLength  = bytesPerPixel * _checkSize;

            // One check longer than the row, so a write that starts one check in still has
            // xStreamLength bytes to copy.
            byte[] buffer1    = new byte[xStreamLength + xCheckLength];

            PixelValue pvCur;

            int outOffset = 0;
            // Sampled at y = 0 and z = 0, so along the buffer the colors alternate from X1 with
            // the phase of X1 alone.
            for (int x = pixelRegionIntersection.X1; 
                     x < pixelRegionIntersection.X2 + _checkSize;  // extend beyond the end.
                     x++) {
                GetPixelValue(x, 0, 0, out pvCur);
                pvCur.Write(pixelType, buffer1, outOffset);
                outOffset += bytesPerPixel;
            }

            for (int z = pixelRegionIntersection.Z1; z < pixelRegionIntersection.Z2; z++) {
                for (int y = pixelRegionIntersection.Y1; 
                         y < pixelRegionIntersection.Y2; 
                         y++) {
                    // Choosing between offset 0 and one check of bytes shifts the row by one
                    // check, which swaps the two colors; with X1 = 0 and a check size of 4, row y
                    // = 4 has parity 1 and starts four pixels into the buffer, so it begins with
                    // _bColor.
                    int xCheckOffset = ((pixelRegionIntersection.X1 / _checkSize) +
                                        (                y   / _checkSize) +
                                        (                z   / _checkSize)) % 2 == 0 ? 0 : xCheckLength;
                    destination.Seek(pixelRegionIntersection.X1, y, z);
                    destination.Write(buffer1, xCheckOffset, xStreamLength);
                }
            }
        }

        // ///////////////////////////////////////////////////////////////////
        public override void GetPixelValue(int x, int y, int z, out PixelValue pv) {
            PixelValue colorValue =
                (((x / _checkSize) +
                  (y / _checkSize) +
                  (z / _checkSize)) % 2 == 0) ? _aColor : _bColor;
            pv.R = colorValue.R;
            pv.G = colorValue.G;
            pv.B = colorValue.B;
            pv.A = colorValue.A;
        }

        public override void GetPixelValue(int x, int y, out PixelValue pv)
        {
            GetPixelValue(x, y, 0, out pv);
        }
    }
    
}
