/*
 * Pattern that gives every pixel of its region one value, ignoring the coordinates in both
 * GetPixelValue overloads. Fill converts the value into the destination's pixel type once for a
 * whole row and then writes that same row at each y and z of the overlap, rather than sampling
 * each pixel as the base Fill does.
 */
namespace Meltavex.PACS.Graphics.TestPatterns
{
    public class UniformPattern : PatternBase {
        protected PixelValue _pixelValue;

        // ///////////////////////////////////////////////////////////////////
        public UniformPattern(PixelRegion pixelRegion, PixelValue pixelValue) :
            base(pixelRegion)
        {
            _pixelValue = pixelValue;
        }

        // ///////////////////////////////////////////////////////////////////
        public override void Fill(IPixelDestination destination) {
            // First figure out what we're writing into.
            PixelRegion pixelRegionIntersection = PixelRegion.FromIntersection(PixelRegion, destination.PixelRegion);
            if (pixelRegionIntersection.IsEmpty) {
                // If the pixel regions don't intersect, just return because
                // there is nothing to do.
                return;
            }

            // Now figure out a few things about the destination.
            PixelType pixelType = destination.PixelRegion.PixelType;
            int     bytesPerPixel = Util.PixelSize(pixelType);

            // XStreamLength is the length of a row segment in bytes.
            int     xStreamLength = pixelRegionIntersection.Width * bytesPerPixel;
            byte[]    buffer1       = new byte[xStreamLength];
            
            // Repeats the value Width times: with 4 bytes per pixel and a width of 3, the buffer
            // is 12 bytes with copies at offsets 0, 4 and 8.
            for (int i = 0; i < pixelRegionIntersection.Width; i++) {
                _pixelValue.Write(pixelType, buffer1, i * bytesPerPixel);
            }

            for (int z = pixelRegionIntersection.Z1; z < pixelRegionIntersection.Z2; z++) {
                for (int y = pixelRegionIntersection.Y1; 
                         y < pixelRegionIntersection.Y2; 
                         y++) {
                    // The buffer never changes between rows, so only the position moves.
                    destination.Seek(pixelRegionIntersection.X1, y, z);
                    destination.Write(buffer1, 0, xStreamLength);
                }
            }
        }

        public override void GetPixelValue(int x, int y, out PixelValue pv)
        {
            // Every channel is copied because an out parameter must be fully assigned before the
            // method returns.
            pv.R = _pixelValue.R;
            pv.G = _pixelValue.G;
            pv.B = _pixelValue.B;
            pv.A = _pixelValue.A;
        }

        public override void GetPixelValue(int x, int y, int z, out PixelValue pv)
        {
            pv.R = _pixelValue.R;
            pv.G = _pixelValue.G;
            pv.B = _pixelValue.B;
            pv.A = _pixelValue.A;
        }

    }

}
