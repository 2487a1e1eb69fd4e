using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Meltavex.PACS.Graphics.OpenGL2
{
    /// <summary>
    /// Loads the software OpenGL library (opengl32.dll beside the application) ahead of the
    /// system one, so the GL bindings resolve to it. Dispose unloads it.
    /// </summary>
    internal class GlLoader : IDisposable
    {
        private IntPtr module;

        private GlLoader(IntPtr module)
        {
            this.module = module;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(string fileName, IntPtr file, LoadLibraryFlags flags);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr module);

        /// <summary>
        /// Null when there is no software library beside the application or it cannot be loaded.
        /// </summary>
        public static GlLoader BindSoftwareGl()
        {
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "opengl32.dll");
            if (!File.Exists(path))
                return null;
            IntPtr module = LoadLibraryEx(path, IntPtr.Zero, LoadLibraryFlags.LOAD_WITH_ALTERED_SEARCH_PATH);
            return module == IntPtr.Zero ? null : new GlLoader(module);
        }

        public void Dispose()
        {
            if (module != IntPtr.Zero)
            {
                FreeLibrary(module);
                module = IntPtr.Zero;
            }
        }
    }
}
