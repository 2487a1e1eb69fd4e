using System;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    public struct HdHitTestInfo
    {
        /// <summary>
        /// The point is given in the header's client coordinates. flags and iItem are filled in by
        /// the hit-test message.
        /// </summary>
        public POINT pt;	//POINT Pt; //Value specifying the position of the cursor. 
        public uint flags;	//UInt32 Flags; //	Value specifying the results of a hit test
        public int iItem;	//Int32 iItem; 	//Value specifying the index of the hit-test header item
    }
}
