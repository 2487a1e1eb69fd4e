/*
 * Describes a box of pixels with integer corners together with the PixelInfo of its samples, and
 * cuts it into overlapping tiles small enough for a graphics card. The public Divide overloads
 * turn GraphicsCaps limits, and optionally a video-memory budget, into maximum tile extents and
 * hand them to a private iterator that yields tiles lazily. Each tile gets a DrawBox that trims
 * the border it shares with its neighbours, and ComputeTextureTransform turns that box into a
 * texture-space offset and scale. Intersection and scaling helpers derive new regions from
 * existing ones.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// This is a three-dimensional region.
    /// </summary>
    [Serializable]
    public class PixelRegion : Region3i, ICloneable
    {
        /// <summary>
        /// Public and writable; the factory methods pass the source region's PixelInfo on to the
        /// regions they build, and Clone replaces it with PixelInfo.Clone() in the copy.
        /// </summary>
        public PixelInfo PixelInfo;

        /// <summary>
        /// Leaves the corners to the base default; FromLocalPixelRegion sets all six corners right
        /// after through an object initializer.
        /// </summary>
        protected PixelRegion(PixelInfo pixelInfo)
        {
            PixelInfo = pixelInfo;
        }

        public PixelRegion(int x1, int y1, int z1, int width, int height, int depth, PixelInfo pixelInfo)
            : base(x1, y1, z1, width, height, depth)
        {
            PixelInfo = pixelInfo;
        }

        public PixelRegion(int width, int height, int depth, PixelInfo pixelInfo)
            : base(width, height, depth)
        {
            PixelInfo = pixelInfo;
        }

        public PixelRegion(int width, int height, int depth, PixelType pixelType)
            : base(width, height, depth)
        {
            PixelInfo = new PixelInfo(pixelType);
        }

        public PixelRegion(int x1, int y1, int width, int height, PixelInfo pixelInfo)
            : base(x1, y1, width, height)
        {
            PixelInfo = pixelInfo;
        }

        public PixelRegion(int width, int height, PixelInfo pixelInfo)
            : base(width, height)
        {
            PixelInfo = pixelInfo;
        }

        public PixelRegion(int width, int height, PixelType pixelType)
            : base(width, height)
        {
            PixelInfo = new PixelInfo(pixelType);
        }
        
        /// <summary>
        /// Keeps origin, size and pixel info but places the region at z1, so the same box moves
        /// along z without changing depth.
        /// </summary>
        public PixelRegion(PixelRegion pixelRegion, int z1)
            : this(pixelRegion.X1, pixelRegion.Y1, z1, pixelRegion.Width, pixelRegion.Height, pixelRegion.Depth, pixelRegion.PixelInfo) 
        {
        }

        public PixelType PixelType
        {
            get { return PixelInfo.PixelType; }
        }

        public string PresentationID
        {
            get { return PixelInfo.PresentationId; }
        }

        public Region3i Bounds
        {
            // A plain Region3i copy of the corners, without pixel info or draw box.
            get { return new Region3i(this.X1, this.Y1, this.Z1, this.Width, this.Height, this.Depth); }
        }

        public long SizeInBytes
        {
            // Each factor is widened to long before multiplying, so 2048 × 2048 × 1024 two-byte
            // voxels give 8 GiB instead of overflowing int.
            get { return (long)Width * (long)Height * (long)Depth * Util.PixelSize(PixelType); }
        }

        private const int MAXDIM = int.MaxValue;

        // this is the bounding box for centers of texels
        // this is for drawing our image, not for image processing

        private BoundingBox? _drawBox = null;
        /// <summary>
        /// When nothing was assigned, the box spans the region's corners and is rebuilt on each
        /// read, so it follows later changes to the corners; Divide assigns a trimmed box to every
        /// tile it yields.
        /// </summary>
        public BoundingBox DrawBox
        {
            get
            {
                if (!_drawBox.HasValue)
                {
                    return new BoundingBox(new Vector3(X1, Y1, Z1), new Vector3(X2, Y2, Z2));
                }
                return _drawBox.Value;
            }
            set
            {
                _drawBox = value;
            }
        }

        private static PixelRegion FromLocalPixelRegion(int x1, int y1, int z1, int x2, int y2, int z2, PixelInfo pixelInfo)
        {
            return new PixelRegion(pixelInfo)
                       {
                           X1 = x1,
                           X2 = x2,
                           Y1 = y1,
                           Y2 = y2,
                           Z1 = z1,
                           Z2 = z2
                       };
        }

        /// <summary>
        /// Takes the larger start and smaller end on each axis and keeps a's PixelInfo; for
        /// disjoint inputs the end falls below the start on at least one axis, which callers such
        /// as PixelStream.Fill test with IsEmpty.
        /// </summary>
        public static PixelRegion FromIntersection(PixelRegion a, PixelRegion b)
        {
            return FromLocalPixelRegion(
                Math.Max(a.X1, b.X1),
                Math.Max(a.Y1, b.Y1),
                Math.Max(a.Z1, b.Z1),
                Math.Min(a.X2, b.X2),
                Math.Min(a.Y2, b.Y2),
                Math.Min(a.Z2, b.Z2),
                a.PixelInfo);
        }

        /// <summary>
        /// Origin and size are scaled and rounded separately, so X1 = 10, Width = 20 with scale 0.5
        /// gives X1 = 5, Width = 10, but the rounded end need not equal the rounded scaled end in
        /// general.
        /// </summary>
        public static PixelRegion FromScaledPixelRegion(PixelRegion oldRegion, float scaleX, float scaleY, float scaleZ)
        {
            return new PixelRegion(
                Util.RoundToInt(oldRegion.X1 * scaleX), 
                Util.RoundToInt(oldRegion.Y1 * scaleY), 
                Util.RoundToInt(oldRegion.Z1 * scaleZ), 
                Util.RoundToInt(oldRegion.Width * scaleX), 
                Util.RoundToInt(oldRegion.Height * scaleY), 
                Util.RoundToInt(oldRegion.Depth * scaleZ), 
                oldRegion.PixelInfo);
        }
        
        public static PixelRegion FromScaledPixelRegion(PixelRegion oldRegion, float scaleX, float scaleY)
        {
            return new PixelRegion(
                Util.RoundToInt(oldRegion.X1 * scaleX), 
                Util.RoundToInt(oldRegion.Y1 * scaleY), 
                Util.RoundToInt(oldRegion.Width * scaleX), 
                Util.RoundToInt(oldRegion.Height * scaleY), 
                oldRegion.PixelInfo);
        }

        /// <summary>
        /// Divide this volumetric region into sections that can be processed by the GPU.
        /// Returns an enumerator because this loop can be memory intensive
        /// </summary>
        /// <param name="caps">The graphics card to use</param>
        /// <returns></returns>
        public IEnumerable<PixelRegion> Divide(GraphicsCaps caps)
        {
            int maxWidth = MAXDIM;
            int maxHeight = MAXDIM;
            int maxPowWidth = MAXDIM;
            int maxPowHeight = MAXDIM;
            int maxPowDepth = MAXDIM;

            // A 2D image is limited per axis by the card's texture width and height; a volume uses
            // MaxVolume as the cap on every axis, and whichever limits are not set stay at
            // int.MaxValue.
            if (Is2D)
            {
                maxWidth = Math.Min(MAXDIM, caps.MaxWidth);
                maxHeight = Math.Min(MAXDIM, caps.MaxHeight);
            }
            else
            {
                int pow = Math.Min(MAXDIM, caps.MaxVolume);

                maxPowWidth = pow;
                maxPowHeight = pow;
                maxPowDepth = pow;
            }

            return Divide(maxWidth, maxHeight, maxPowWidth, maxPowHeight, maxPowDepth);
        }

        /// <summary>
        /// Divide this volumetric region into sections that can be processed by the GPU.
        /// Returns an enumerator because this loop can be memory intensive
        /// </summary>
        /// <param name="caps">The graphics card to use</param>
        /// <returns></returns>
        public IEnumerable<PixelRegion> Divide(GraphicsCaps caps, uint vidMemMB)
        {
            int maxWidth = MAXDIM;
            int maxHeight = MAXDIM;
            int maxPowWidth = MAXDIM;
            int maxPowHeight = MAXDIM;
            int maxPowDepth = MAXDIM;

            if (Is2D)
            {
                maxWidth = Math.Min(MAXDIM, caps.MaxWidth);
                maxHeight = Math.Min(MAXDIM, caps.MaxHeight);
            }
            else
            {
                // Each axis starts at NextPower2 of its extent, capped by MaxVolume, and is then
                // shrunk until the tile fits the memory budget.
                maxPowWidth = Math.Min(MAXDIM, Math.Min(Util.NextPower2(Width), caps.MaxVolume));
                maxPowHeight = Math.Min(MAXDIM, Math.Min(Util.NextPower2(Height), caps.MaxVolume));
                maxPowDepth = Math.Min(MAXDIM, Math.Min(Util.NextPower2(Depth), caps.MaxVolume));


                // The budget is counted in pixels, not bytes: 256 MB with two-byte pixels gives
                // 134,217,728 elements.
                long maxDataSize = (long)vidMemMB * 1024 * 1024 / Util.PixelSize(PixelInfo.PixelType);

                // find a power of two backing
                while ((maxPowWidth * maxPowHeight * maxPowDepth) > maxDataSize)
                {
                    // Width, height and depth are halved in turn, checking after each step; caps
                    // of 1024 on all axes against a budget of 2^27 go to 512 × 1024 × 1024, then
                    // 512 × 512 × 1024, then 512 × 512 × 512, which fits and stops the loop.
                    maxPowWidth /= 2;
                    
                    if ((maxPowWidth * maxPowHeight * maxPowDepth) <= maxDataSize)
                    {
                        break;
                    }
                    
                    maxPowHeight /= 2;
                    
                    if ((maxPowWidth * maxPowHeight * maxPowDepth) <= maxDataSize)
                    {
                        break;
                    }
                    
                    maxPowDepth /= 2;
                    
                    if ((maxPowWidth * maxPowHeight * maxPowDepth) <= maxDataSize)
                    {
                        break;
                    }
                }
            }

            return Divide(maxWidth, maxHeight, maxPowWidth, maxPowHeight, maxPowDepth);
        }

        /// <summary>
        /// Divide this volumetric region into sections that can be processed by the GPU.
        /// Returns an enumerator because this loop can be memory intensive
        /// </summary>
        /// <param name="maxWidth">The maximum width supported by the target graphics card</param>
        /// <param name="maxHeight">The maximum height supported by the target graphics card</param>
        /// <param name="maxPowWidth">The maximum volume width supported by the target graphics card</param>
        /// <param name="maxPowHeight">The maximum volume height supported by the target graphics card</param>
        /// <param name="maxPowDepth">The maximum volume depth supported by the target graphics card</param>
        /// <param name="borderSize">Size of the borders to include</param>
        /// <returns></returns>
        IEnumerable<PixelRegion> Divide(int maxWidth, int maxHeight, int maxPowWidth, int maxPowHeight, int maxPowDepth, int borderSize = 2)
        {
            // Neighbouring tiles overlap by borderSize pixels, and each side of the overlap trims
            // half of it from its draw box; with the default of 2 that is one pixel.
            float halfBorderWidth = borderSize / 2.0f;

            if (Is2D)
            {
                // The step is the tile size minus the border, so it must stay positive; for X1 =
                // 0, X2 = 1000, maxWidth = 512 this yields tiles covering 0–512 and 510–1000, and
                // an axis no longer than borderSize yields no tiles at all.
                for (int y = Y1; y < Y2 - borderSize; y += maxHeight - borderSize)
                {
                    for (int x = X1; x < X2 - borderSize; x += maxWidth - borderSize)
                    {
                        var r = new PixelRegion(x, y, Math.Min(maxWidth, X2 - x), Math.Min(maxHeight, Y2 - y), PixelInfo);
                        // Edges on the outside of the whole region keep their position, while
                        // inner edges move in by half the border, so in the example above the two
                        // draw boxes are 0–511 and 511–1000 and meet in the middle of the overlap;
                        // z spans 0 to 1 for a flat image.
                        r.DrawBox = new BoundingBox(new Vector3(r.X1 == X1 ? r.X1 : r.X1 + halfBorderWidth, r.Y1 == Y1 ? r.Y1 : r.Y1 + halfBorderWidth, 0),
                                                    new Vector3(r.X2 == X2 ? r.X2 : r.X2 - halfBorderWidth, r.Y2 == Y2 ? r.Y2 : r.Y2 - halfBorderWidth, 1)); 
                        yield return r;
                    }
                }
            }
            else
            {
                // Same tiling as the 2D case, done on all three axes with the power-of-two limits.
                for (int z = Z1; z < Z2 - borderSize; z += maxPowDepth - borderSize)
                {
                    for (int y = Y1; y < Y2 - borderSize; y += maxPowHeight - borderSize)
                    {
                        for (int x = X1; x < X2 - borderSize; x += maxPowWidth - borderSize)
                        {
                            var r = new PixelRegion(x, y, z, Math.Min(maxPowWidth, X2 - x), Math.Min(maxPowHeight, Y2 - y), Math.Min(maxPowDepth, Z2 - z), PixelInfo);
                            // Same half-border trimming as the 2D case, applied on all three axes.
                            r.DrawBox = new BoundingBox(new Vector3(r.X1 == X1 ? r.X1 : r.X1 + halfBorderWidth, r.Y1 == Y1 ? r.Y1 : r.Y1 + halfBorderWidth, r.Z1 == Z1 ? r.Z1 : r.Z1 + halfBorderWidth),
                                                        new Vector3(r.X2 == X2 ? r.X2 : r.X2 - halfBorderWidth, r.Y2 == Y2 ? r.Y2 : r.Y2 - halfBorderWidth, r.Z2 == Z2 ? r.Z2 : r.Z2 - halfBorderWidth));
                            yield return r;
                        }
                    }
                }
             }
        }

        public Matrix ComputeTextureTransform(int width, int height, int depth)
        {
            BoundingBox a = DrawBox;

            // The draw box's offset from the region's Location; for a tile starting at x = 510
            // with draw box starting at 511 this is 1.
            Vector3 min = a.Minimum - (Vector3)Location;

            if (Is2D)
            {
                // Offset and extent of the draw box as fractions of the texture size: a
                // 490-pixel-wide tile with draw box 511–1000 gives translation 1/490 and scale
                // 489/490 on x; z is left untouched in 2D.
                return Matrix.Translation(min.X / width, min.Y / height, 0)
                     * Matrix.Scaling(a.Size.X / width, a.Size.Y / height, 1);
            }

            return Matrix.Translation(min.X / width, min.Y / height, min.Z / depth)
                 * Matrix.Scaling(a.Size.X / width, a.Size.Y / height, a.Size.Z / depth);
        }

        public PixelRegion Clone()
        {
            // The shallow copy takes coordinates and the nullable draw box by value; PixelInfo is
            // then cloned so the copy does not share it with this region.
            PixelRegion a = (PixelRegion)MemberwiseClone();
            a.PixelInfo = PixelInfo.Clone();
            return a;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
