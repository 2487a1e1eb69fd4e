/*
 * Typed view of a referenced SOP class and instance UID pair over a base element list. The class
 * UID is read as an AbstractSyntax and the instance UID as a Uid, while both setters write through
 * SetUid.
 */
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    //PS 3.3-2007 Table 10-17 
    public sealed class SOPInstanceReferenceMacroIOD : IODLegacy
    {
        public SOPInstanceReferenceMacroIOD()
        {
        }
        /// <summary>
        /// Binds the macro to the given list through the base constructor.
        /// </summary>
        public SOPInstanceReferenceMacroIOD(ElementList elist)
                            : base(elist)
        {
        }
        public AbstractSyntax ReferencedSOPClassUID
        {
            get
            {
                return GetASN(VrDictionary.Tags.ReferencedSopClassUid);
            }
            set
            {
                SetUid(VrDictionary.Tags.ReferencedSopClassUid, value);
            }
        }   
        public Uid ReferencedSOPInstanceUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid);
            }
            set
            {
                SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value);
            }
        }
    }
}
