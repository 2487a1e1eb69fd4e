// Stand-in for Tao.OpenGl and Tao.Platform.Windows (OpenGL bindings, not served by any registry): a plain
// stand-in that lets the OpenGL back end run without a GL driver. It hands out names and keeps the texture
// images it is given; it draws nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace Tao.OpenGl
{
    public static class Gl
    {
        public const int GL_FALSE = 0, GL_TRUE = 1, GL_NO_ERROR = 0;
        public const int GL_POINTS = 0x0000, GL_LINES = 0x0001, GL_LINE_STRIP = 0x0003, GL_TRIANGLES = 0x0004, GL_TRIANGLE_STRIP = 0x0005, GL_TRIANGLE_FAN = 0x0006;
        public const int GL_ONE = 1, GL_SRC_ALPHA = 0x0302, GL_ONE_MINUS_SRC_ALPHA = 0x0303, GL_CONSTANT_COLOR = 0x8001;
        public const int GL_FUNC_ADD = 0x8006, GL_MIN = 0x8007, GL_MAX = 0x8008;
        public const int GL_FRONT_AND_BACK = 0x0408, GL_CULL_FACE = 0x0B44, GL_LIGHTING = 0x0B50, GL_BLEND = 0x0BE2;
        public const int GL_UNPACK_ALIGNMENT = 0x0CF5, GL_TEXTURE_2D = 0x0DE1, GL_TEXTURE_3D = 0x806F, GL_PROXY_TEXTURE_2D = 0x8064;
        public const int GL_TEXTURE_WIDTH = 0x1000, GL_TEXTURE_HEIGHT = 0x1001, GL_TEXTURE_INTERNAL_FORMAT = 0x1003, GL_TEXTURE_DEPTH = 0x8071;
        public const int GL_FLOAT = 0x1406, GL_MODELVIEW = 0x1700, GL_PROJECTION = 0x1701, GL_VENDOR = 0x1F00, GL_VERSION = 0x1F02;
        public const int GL_LINE = 0x1B01, GL_FILL = 0x1B02, GL_SMOOTH = 0x1D01, GL_NEAREST = 0x2600, GL_LINEAR = 0x2601;
        public const int GL_TEXTURE_MAG_FILTER = 0x2800, GL_TEXTURE_MIN_FILTER = 0x2801, GL_TEXTURE_WRAP_S = 0x2802, GL_TEXTURE_WRAP_T = 0x2803, GL_TEXTURE_WRAP_R = 0x8072;
        public const int GL_CLIP_PLANE0 = 0x3000, GL_COLOR_BUFFER_BIT = 0x4000, GL_VIEWPORT_BIT = 0x0800;
        public const int GL_VERTEX_ARRAY = 0x8074, GL_COLOR_ARRAY = 0x8076, GL_INDEX_ARRAY = 0x8077, GL_TEXTURE_COORD_ARRAY = 0x8078, GL_EDGE_FLAG_ARRAY = 0x8079;
        public const int GL_MULTISAMPLE_ARB = 0x809D, GL_TEXTURE_BASE_LEVEL = 0x813C, GL_TEXTURE_MAX_LEVEL = 0x813D, GL_GENERATE_MIPMAP = 0x8191;
        public const int GL_FOG_COORDINATE_ARRAY = 0x8457, GL_SECONDARY_COLOR_ARRAY = 0x845E, GL_TEXTURE0 = 0x84C0;
        public const int GL_TEXTURE_FILTER_CONTROL = 0x8500, GL_TEXTURE_LOD_BIAS = 0x8501, GL_ARRAY_BUFFER = 0x8892, GL_STATIC_DRAW = 0x88E4;
        public const int GL_VALIDATE_STATUS = 0x8B83, GL_INFO_LOG_LENGTH = 0x8B84;
        public const int GL_FRAMEBUFFER_COMPLETE_EXT = 0x8CD5, GL_FRAMEBUFFER_UNSUPPORTED_EXT = 0x8CDD, GL_COLOR_ATTACHMENT0_EXT = 0x8CE0, GL_FRAMEBUFFER_EXT = 0x8D40;

        private class Image
        {
            public int Width, Height, Depth;
            public byte[] Data;
        }

        private static int _nextName = 1;
        private static readonly Dictionary<int, int> _bound = new Dictionary<int, int>();
        private static readonly Dictionary<int, Dictionary<int, int>> _parameters = new Dictionary<int, Dictionary<int, int>>();
        private static readonly Dictionary<int, Image> _images = new Dictionary<int, Image>();
        private static readonly Dictionary<int, Image> _proxies = new Dictionary<int, Image>();

        private static int NewName() { lock (_bound) { return _nextName++; } }

        private static int Bound(int target) { int name; return _bound.TryGetValue(target, out name) ? name : 0; }

        private static Image Store(int target, int width, int height, int depth, object pixels)
        {
            // Only a byte array is kept, as a copy; any other pixel source stores no data, where
            // OpenGL reads the pixels from it too.
            var image = new Image { Width = width, Height = height, Depth = depth, Data = pixels is byte[] ? (byte[])((byte[])pixels).Clone() : null };
            if (target == GL_PROXY_TEXTURE_2D)
                _proxies[target] = image;
            else
                _images[Bound(target)] = image;
            return image;
        }

        public static void ReloadFunctions() { }

        /// <summary>
        /// Makes one name however large n is, and names count up from 1 and are never reused, even
        /// after glDeleteTextures; OpenGL fills n names.
        /// </summary>
        public static void glGenTextures(int n, out int texture) { texture = NewName(); }
        public static void glGenBuffers(int n, out int buffer) { buffer = NewName(); }
        public static void glGenFramebuffersEXT(int n, out int framebuffer) { framebuffer = NewName(); }
        public static void glDeleteTextures(int n, int[] textures) { foreach (int t in textures) { _images.Remove(t); _parameters.Remove(t); } }
        public static void glDeleteBuffers(int n, ref int buffer) { }
        public static void glDeleteFramebuffersEXT(int n, ref int framebuffer) { }
        public static void glDeleteRenderbuffersEXT(int n, ref int renderbuffer) { }

        public static void glBindTexture(int target, int texture) { _bound[target] = texture; }
        public static void glBindBuffer(int target, int buffer) { _bound[target] = buffer; }
        public static void glBindFramebufferEXT(int target, int framebuffer) { _bound[target] = framebuffer; }
        public static void glBufferData(int target, IntPtr size, object data, int usage) { }
        /// <summary>
        /// Every framebuffer reports complete, whatever is attached or bound.
        /// </summary>
        public static int glCheckFramebufferStatusEXT(int target) { return GL_FRAMEBUFFER_COMPLETE_EXT; }
        public static void glFramebufferTexture2DEXT(int target, int attachment, int textarget, int texture, int level) { }
        public static void glGenerateMipmapEXT(int target) { }

        public static void glTexImage2D(int target, int level, int internalFormat, int width, int height, int border, int format, int type, object pixels)
        {
            // Mip levels above 0 are dropped.
            if (level == 0)
                Store(target, width, height, 1, pixels).Depth = 1;
        }

        public static void glTexImage3D(int target, int level, int internalFormat, int width, int height, int depth, int border, int format, int type, object pixels)
        {
            if (level == 0)
                Store(target, width, height, depth, pixels);
        }

        /// <summary>
        /// Copies back what glTexImage stored for the bound texture (level 0 only).
        /// </summary>
        public static void glGetTexImage(int target, int level, int format, int type, object pixels)
        {
            Image image;
            var destination = pixels as byte[];
            if (level == 0 && destination != null && _images.TryGetValue(Bound(target), out image) && image.Data != null)
                Buffer.BlockCopy(image.Data, 0, destination, 0, Math.Min(image.Data.Length, destination.Length));
        }

        public static void glGetTexLevelParameteriv(int target, int level, int pname, out int value)
        {
            Image image;
            // A proxy query finds the size it was last given, so no size is refused as too large.
            bool found = target == GL_PROXY_TEXTURE_2D ? _proxies.TryGetValue(target, out image) : _images.TryGetValue(Bound(target), out image);
            value = 0;
            if (!found)
                return;
            // Any level gives the level-0 size halved per level, at least 1, even when that level
            // was never made; OpenGL gives 0 for an undefined level. The internal format always
            // reads as 1.
            if (pname == GL_TEXTURE_WIDTH) value = Math.Max(1, image.Width >> level);
            else if (pname == GL_TEXTURE_HEIGHT) value = Math.Max(1, image.Height >> level);
            else if (pname == GL_TEXTURE_DEPTH) value = Math.Max(1, image.Depth >> level);
            else if (pname == GL_TEXTURE_INTERNAL_FORMAT) value = 1;
        }

        public static void glTexParameteri(int target, int pname, int param)
        {
            int name = Bound(target);
            if (!_parameters.ContainsKey(name))
                _parameters[name] = new Dictionary<int, int>();
            _parameters[name][pname] = param;
        }

        public static void glGetTexParameteriv(int target, int pname, out int value)
        {
            Dictionary<int, int> values;
            value = _parameters.TryGetValue(Bound(target), out values) && values.ContainsKey(pname) ? values[pname] : 0;
        }

        public static void glTexEnvf(int target, int pname, float param) { }
        public static void glPixelStorei(int pname, int param) { }
        public static void glActiveTexture(int texture) { }

        public static string glGetString(int name) { return name == GL_VERSION ? "2.1 stand-in" : "Stand-in"; }

        /// <summary>
        /// Every program validates and has an empty log.
        /// </summary>
        public static void glGetProgramiv(int program, int pname, out int value) { value = pname == GL_VALIDATE_STATUS ? GL_TRUE : 0; }
        public static void glGetProgramInfoLog(int program, int bufSize, out int length, StringBuilder infoLog) { length = 0; }
        public static void glValidateProgram(int program) { }
        public static void glUseProgram(int program) { }
        public static void glDeleteProgram(int program) { }
        /// <summary>
        /// Never reports an error.
        /// </summary>
        public static int glGetError() { return GL_NO_ERROR; }
        /// <summary>
        /// Every uniform name reads as -1, OpenGL's answer for an unknown uniform, so the glUniform
        /// calls aim at no location.
        /// </summary>
        public static int glGetUniformLocation(int program, string name) { return -1; }
        public static void glUniform1f(int location, float v0) { }
        public static void glUniform1i(int location, int v0) { }
        public static void glUniform2f(int location, float v0, float v1) { }
        public static void glUniform3f(int location, float v0, float v1, float v2) { }
        public static void glUniform4f(int location, float v0, float v1, float v2, float v3) { }
        public static void glUniformMatrix4fv(int location, int count, int transpose, float[] value) { }

        public static void glEnable(int cap) { }
        public static void glDisable(int cap) { }
        public static void glEnableClientState(int array) { }
        public static void glDisableClientState(int array) { }
        public static void glEnableVertexAttribArray(int index) { }
        public static void glVertexAttribPointer(int index, int size, int type, int normalized, int stride, IntPtr pointer) { }
        public static void glVertexPointer(int size, int type, int stride, IntPtr pointer) { }
        public static void glTexCoordPointer(int size, int type, int stride, IntPtr pointer) { }
        public static void glDrawArrays(int mode, int first, int count) { }
        public static void glBegin(int mode) { }
        public static void glEnd() { }
        public static void glVertex3f(float x, float y, float z) { }
        public static void glVertexAttrib1f(int index, float x) { }
        public const int GL_MAX_TEXTURE_SIZE = 0x0D33, GL_MAX_3D_TEXTURE_SIZE = 0x8073;
        // A GL 2.1 card: 8192 texels a side in 2D, 2048 in 3D.
        public static void glGetIntegerv(int pname, out int value) { value = pname == GL_MAX_TEXTURE_SIZE ? 8192 : pname == GL_MAX_3D_TEXTURE_SIZE ? 2048 : 0; }
        public static void glTexCoord3f(float s, float t, float r) { }
        public static void glColor4f(float red, float green, float blue, float alpha) { }

        public static void glBlendColor(float red, float green, float blue, float alpha) { }
        public static void glBlendEquation(int mode) { }
        public static void glBlendFunc(int sfactor, int dfactor) { }
        public static void glClear(int mask) { }
        public static void glClearColor(float red, float green, float blue, float alpha) { }
        public static void glClipPlane(int plane, double[] equation) { }
        public static void glPolygonMode(int face, int mode) { }
        public static void glShadeModel(int mode) { }
        public static void glViewport(int x, int y, int width, int height) { }
        public static void glMatrixMode(int mode) { }
        public static void glLoadIdentity() { }
        public static void glLoadMatrixf(float[] m) { }
        public static void glPushMatrix() { }
        public static void glPopMatrix() { }
        public static void glPushAttrib(int mask) { }
        public static void glPopAttrib() { }
        public static void glFlush() { }
        public static void glFinish() { }
    }

    public static class Glu
    {
        public static int gluBuild2DMipmaps(int target, int internalFormat, int width, int height, int format, int type, object data)
        {
            // Stores level 0 at the given size only; GLU also scales the image to a power of two
            // and builds every mip level.
            Gl.glTexImage2D(target, 0, internalFormat, width, height, 0, format, type, data);
            return 0;
        }
    }
}
