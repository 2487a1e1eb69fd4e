using System;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// The window rectangle (pixels) and depth range a projection is drawn into.
    /// </summary>
    [Serializable]
    public struct Viewport
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public float MinZ;
        public float MaxZ;

        public Viewport(int x, int y, int width, int height)
            : this(x, y, width, height, 0f, 1f)
        {
        }

        public Viewport(int x, int y, int width, int height, float minZ, float maxZ)
        {
            X = x; Y = y; Width = width; Height = height; MinZ = minZ; MaxZ = maxZ;
        }

        /// <summary>
        /// Projection space (-1..1, y up, depth 0..1) to window pixels (y down, depth MinZ..MaxZ).
        /// </summary>
        public Matrix ToWindowTransform
        {
            get
            {
                return new Matrix
                       {
                           M11 = Width / 2f,
                           M22 = -Height / 2f,
                           M33 = MaxZ - MinZ,
                           M41 = X + Width / 2f,
                           M42 = Y + Height / 2f,
                           M43 = MinZ,
                           M44 = 1,
                       };
            }
        }

        /// <summary>
        /// Window pixels back to projection space.
        /// </summary>
        public Matrix FromWindowTransform
        {
            get { return Matrix.Invert(ToWindowTransform); }
        }
    }
}
