using System;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Used with the HDM_LAYOUT message to set the size and position of a header control.
    /// </summary>
    public struct HdLayout
    {
        /// <summary>
        /// Both fields are native pointers. The rectangle is updated to exclude the area the header
        /// will occupy.
        /// </summary>
        public IntPtr prc;      // Pointer to the bounding rectangle of the header control
        public IntPtr pwpos;    // Pointer to a WINDOWPOS structure that receives the size and position
    }
}
