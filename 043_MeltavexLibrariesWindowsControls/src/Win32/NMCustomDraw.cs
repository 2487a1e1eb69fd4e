using System;
using System.Runtime.InteropServices;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// The notification header comes first, so an NMHDR pointer can be reinterpreted as this struct
    /// once the code is known to be NM_CUSTOMDRAW.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct NmCustomDraw
    {
        // The header of all notification messages. Must be filled out.
        public NmHdr hdr;

        // Current drawing stage. It can be one of the CDDS_XXX values.
        public Int32 dwDrawStage;

        // Logical device context (DC) for the control. Before using it to draw, make sure you restore the DC to its original state.
        public IntPtr hdc;


        // Rectangle that represents the client area of the control.
        public Rect rc;
        
        // Application-defined item specification. In an LVN_ODCACHEHINT notification, this member specifies the range of cached items.
        // Value of the dwItemSpec member is the row item on list view in light items, header column item when item container is a header, 
        // list view item when item container is a list view, etc.
        // Use IntPtr.ToInt32 to get the 32 bit int version of this value.
        public IntPtr dwItemSpec;

        // Item's current state. It is a combination of the CDIS_XXX values.
        public UInt32 uItemState;

        // Application-defined item data.
        public IntPtr lItemlParam;
    }
}
