// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
namespace SlimDX.Direct3D9
{
    public struct Viewport
    {
        public int X, Y, Width, Height;
        public float MinZ, MaxZ;
        public Viewport(int x, int y, int width, int height) : this(x, y, width, height, 0f, 1f) { }
        public Viewport(int x, int y, int width, int height, float minZ, float maxZ)
        {
            X = x; Y = y; Width = width; Height = height; MinZ = minZ; MaxZ = maxZ;
        }
    }
}
