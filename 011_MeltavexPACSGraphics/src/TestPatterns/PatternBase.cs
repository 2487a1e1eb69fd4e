/*
 * Base for test patterns that act as pixel sources over a fixed region: subclasses supply
 * per-pixel values through the two GetPixelValue overloads, and the default Fill turns those
 * values into bytes for any destination. Fill clips to the overlap of both regions. Then, for each
 * z slice and row, it samples every pixel, converts it to the destination's pixel type, seeks to
 * the row start and writes the row. Subclasses with a faster way to build rows override Fill.
 */
namespace Meltavex.PACS.Graphics.TestPatterns
{
    // The pattern base class is used to implement the IPixelSource.

    public abstract class PatternBase : IPixelSource
    {
        protected PixelRegion
            _pixelRegion;

        // ///////////////////////////////////////////////////////////////////
        public abstract void GetPixelValue(int x, int y, out PixelValue pv);

        // ///////////////////////////////////////////////////////////////////
        public abstract void GetPixelValue(int x, int y, int z, out PixelValue pv);

        // ///////////////////////////////////////////////////////////////////
        public PatternBase(PixelRegion pixelRegion) {
            _pixelRegion = pixelRegion;
        }

        // ///////////////////////////////////////////////////////////////////
        public virtual PixelType PixelType {
            get {
                // Patterns have no native format; Fill always uses the destination's pixel type.
                return PixelType.Unknown;
            }
        }

        // ///////////////////////////////////////////////////////////////////
        public virtual PixelRegion PixelRegion {
            get {
                return _pixelRegion;
            }
        }

        // ///////////////////////////////////////////////////////////////////
        public virtual void Fill(IPixelDestination destination) {
            // First figure out what we're writing into.
            PixelRegion pixelRegionIntersection = PixelRegion.FromIntersection(PixelRegion, destination.PixelRegion);
            if (pixelRegionIntersection.IsEmpty) {
                // If the pixel regions don't intersect, just return because
                // there is nothing to do.
                return;
            }

            // Now figure out a few things about the destination.
            PixelType pixelType    = destination.PixelRegion.PixelType;
            // This size sets both the length of the buffer and the step between pixels in it.
            int bytesPerPixel = Util.PixelSize(pixelType);

            // XStreamLength is the length of a row segment in bytes.
            int xStreamLength = pixelRegionIntersection.Width * bytesPerPixel;
            // Allocated once and reused for every row; each row overwrites all xStreamLength bytes
            // before the write.
            byte[] buffer1      = new byte[xStreamLength];
            for (int z = pixelRegionIntersection.Z1; z < pixelRegionIntersection.Z2; z++) {
                for (int y = pixelRegionIntersection.Y1; 
                          y < pixelRegionIntersection.Y2; 
                          y++) {

                    PixelValue pv;
                    int outOffset = 0;
                    for (int x = pixelRegionIntersection.X1; 
                         x < pixelRegionIntersection.X2; 
                         x++) {
                        GetPixelValue(x, y, z, out pv);
                        pv.Write(pixelType, buffer1, outOffset);
                        outOffset += bytesPerPixel;
                    }

                    // Seek has to come before Write, since Write takes only a slice of the buffer
                    // and no position.
                    destination.Seek(pixelRegionIntersection.X1, y, z);
                    destination.Write(buffer1, 0, xStreamLength);
                }
            }
        }

    }

}
