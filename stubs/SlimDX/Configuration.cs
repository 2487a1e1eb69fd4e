// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
using System.Collections.Generic;

namespace SlimDX
{
    public enum ResultWatchFlags { AlwaysIgnore = 0, Throw = 1 }

    /// <summary>
    /// How result codes are treated; the stand-in only records the watches it is given.
    /// </summary>
    public static class Configuration
    {
        private static readonly Dictionary<int, ResultWatchFlags> _watches = new Dictionary<int, ResultWatchFlags>();

        public static void AddResultWatch(Result result, ResultWatchFlags flags) { _watches[result.Code] = flags; }
    }
}
