using Meltavex.Libraries.WindowsControls.Win32;
using System;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// This struct is used for the draw item events for owner draw items.
    /// For full information, see http://msdn.microsoft.com/en-us/library/windows/desktop/bb775802(v=vs.85).aspx
    /// </summary>
    public struct DrawItemStruct
    {
        /// <summary>
        /// The field order and types must match the native DRAWITEMSTRUCT, because the struct is
        /// read straight from the message lParam.
        /// </summary>
        public UInt32 CtlType;		//Set to ODT_BUTTON
        public UInt32 CtlID;		//Identifies the owner-drawn button. The control has this identifier.
        public UInt32 itemID;   //Always 0. The button is a push button, not an item in a list.
        public UInt32 itemAction;	//Indicates the drawing action required. It will be a combination of OA_DRAWENTIRE and/or OA_FOCUS.
        public UInt32 itemState; 	//Indicates the item's current state. It is a combination of ODS_SELECTED, ODS_DISABLED, ODS_FOCUS, ODS_DEFAULT, ODS_COMBOBOXEDIT, and ODS_HOTLIGHT. For more information about these and other flags.
        public IntPtr hWndItem;	//Identifies the owner-drawn button.
        public IntPtr hDC;	//The button's device context.
        public Rect rcItem; //Specifies the button's bounding rectangle in the device context's coordinate.
        public IntPtr itemData;
    }
}
