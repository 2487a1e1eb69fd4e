namespace Meltavex.Libraries.WindowsControls.Win32
{
    public struct LvColumn
    {
        /// <summary>
        /// The string field is marshaled as a pointer. For a get request, a text buffer cannot be
        /// received through a managed string.
        /// </summary>
        public uint 	mask;           //Indicates which other members of the structure the server should use when creating the column.This member can be one or more values from the Structures.LVCFMT structure.
        public int 	fmt;                //Structures.LVCFMT value specifying the alignment of the column heading and the subitem text in the column.The alignment of the leftmost column is always LVCFMT_LEFT; it cannot be changed.
        public int 	cx; 	            //Width, in pixels, of the column.
        public string 	pszText;        //Address of a null-terminated string that contains the column heading. Null if the column does not have a heading. If an embedded null is desired, double null terminate the string.
        public int 	cchTextMax;         //Size of the buffer pointed to by the pszText member. This member is ignored if the structure is not receiving information or the mask member does not include the LVCF_TEXT value.
        public int 	iSubItem; 	        //Index of the subitem associated with the column. Process this member if the mask field includes the LVCF_SUBITEM value.
        public int 	iImage; 	        //Zero-based index of an image in the image list. Process this member if the mask field includes the LVCF_IMAGE value. The member must be I_IMAGENONE if no image is to be shown or if the mask member does not include LVCF_IMAGE.
        /// <summary>
        /// iOrder is the displayed position and iSubItem is the creation index. The two differ
        /// after the user reorders the columns.
        /// </summary>
        public int 	iOrder; 	        //If the application received an LVN_COLUMNCLICK notification, and if the application sets the mask member to LVCF_ORDER, this member receives the index of the clicked column. For information about how to interpret the returned value of iOrder, see the Remarks section (http://msdn.microsoft.com/en-us/library/bb774940(v=VS.85).aspx#Remarks_________Note_12) of the LVN_COLUMNCLICK notification.
    }
}
