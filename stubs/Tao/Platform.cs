// Stand-in for Tao.OpenGl and Tao.Platform.Windows (OpenGL bindings, not served by any registry): a plain
// stand-in that lets the OpenGL back end run without a GL driver. It hands out names and keeps the texture
// images it is given; it draws nothing.
using System;
using System.Runtime.InteropServices;

namespace Tao.Platform.Windows
{
    public static class Gdi
    {
        public const int PFD_DOUBLEBUFFER = 0x01, PFD_DRAW_TO_WINDOW = 0x04, PFD_SUPPORT_OPENGL = 0x20;
        public const byte PFD_TYPE_RGBA = 0, PFD_MAIN_PLANE = 0;

        [StructLayout(LayoutKind.Sequential)]
        public struct PIXELFORMATDESCRIPTOR
        {
            public short nSize, nVersion;
            public int dwFlags;
            public byte iPixelType, cColorBits, cRedBits, cRedShift, cGreenBits, cGreenShift, cBlueBits, cBlueShift, cAlphaBits, cAlphaShift;
            public byte cAccumBits, cAccumRedBits, cAccumGreenBits, cAccumBlueBits, cAccumAlphaBits, cDepthBits, cStencilBits, cAuxBuffers;
            public byte iLayerType, bReserved;
            public int dwLayerMask, dwVisibleMask, dwDamageMask;
        }

        public static int ChoosePixelFormat(IntPtr deviceContext, ref PIXELFORMATDESCRIPTOR descriptor) { return 1; }
        public static bool SetPixelFormat(IntPtr deviceContext, int pixelFormat, ref PIXELFORMATDESCRIPTOR descriptor) { return true; }
        public static bool SwapBuffers(IntPtr deviceContext) { return true; }
    }

    public static class User
    {
        /// <summary>
        /// The window handle stands for its own device context.
        /// </summary>
        public static IntPtr GetDC(IntPtr windowHandle) { return windowHandle == IntPtr.Zero ? new IntPtr(1) : windowHandle; }
        public static int ReleaseDC(IntPtr windowHandle, IntPtr deviceContext) { return 1; }
    }

    public static class Kernel
    {
        public static bool SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize) { return true; }
    }

    public static class Wgl
    {
        public const int WGL_DRAW_TO_WINDOW_ARB = 0x2001, WGL_ACCELERATION_ARB = 0x2003, WGL_SUPPORT_OPENGL_ARB = 0x2010, WGL_DOUBLE_BUFFER_ARB = 0x2011;
        public const int WGL_COLOR_BITS_ARB = 0x2014, WGL_ALPHA_BITS_ARB = 0x201B, WGL_DEPTH_BITS_ARB = 0x2022, WGL_STENCIL_BITS_ARB = 0x2023;
        public const int WGL_FULL_ACCELERATION_ARB = 0x2027, WGL_SAMPLE_BUFFERS_ARB = 0x2041, WGL_SAMPLES_ARB = 0x2042;

        private static int _nextContext = 1;

        public static bool Load(string extension) { return false; }
        public static void ReloadFunctions() { }

        /// <summary>
        /// No multisample formats: the caller falls back to the plain GDI choice.
        /// </summary>
        public static bool wglChoosePixelFormatARB(IntPtr deviceContext, int[] intAttributes, float[] floatAttributes, int maxFormats, int[] formats, int[] numFormats)
        {
            numFormats[0] = 0;
            return false;
        }

        public static IntPtr wglCreateContext(IntPtr deviceContext) { return new IntPtr(_nextContext++); }
        public static bool wglDeleteContext(IntPtr context) { return true; }
        public static bool wglMakeCurrent(IntPtr deviceContext, IntPtr context) { return true; }
        public static bool wglSetPixelFormat(IntPtr deviceContext, int pixelFormat, ref Gdi.PIXELFORMATDESCRIPTOR descriptor) { return true; }
        public static bool wglShareLists(IntPtr context1, IntPtr context2) { return true; }
    }
}
