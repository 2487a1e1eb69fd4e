/*
 * Process-wide switch for rendering-time checks, on by default; because it is static, it is not
 * saved with instance settings.
 */
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing.Settings
{
    public static class Debugging
    {
        private static bool _shoulCheckRenderingTime = true;
        public static bool ShouldCheckRenderingTime
        {
            get { return _shoulCheckRenderingTime; }
            set { _shoulCheckRenderingTime = value; }
        }
    }
}
