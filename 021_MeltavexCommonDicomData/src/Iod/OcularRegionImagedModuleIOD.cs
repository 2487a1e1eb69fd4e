/*
 * Reads and writes the ocular-region attributes of a shared element list: image laterality as a CS
 * string and the relative image position as a code sequence wrapper. The sequence getter adds an
 * empty SQ element on first read so it always has one to wrap. The laterality setter refuses null
 * before it passes the value on.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Summary description for OcularRegionImagedModuleIOD.
    /// </summary>
    public sealed class OcularRegionImagedModuleIOD : IODLegacy
    {
        public OcularRegionImagedModuleIOD()
        {
        }

        public OcularRegionImagedModuleIOD(ElementList el)
            : base(el)
        {

        }

        public string ImageLaterality
        {
            get
            {
                return GetString(VrDictionary.Tags.ImageLaterality);
            }
            set
            {
                // Null throws before SetString runs, so a rejected write leaves any stored
                // laterality unchanged.
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ImageLaterality, VR.CS, value);
            }
        }

        public CodeSequenceMacroIOD RelativeImagePositionCodeSequence
        {
            get
            {
                // When the tag is missing, an SQ element is inserted first, so even a read changes
                // the list.
                if (!elist.Exists(VrDictionary.Tags.RelativeImagePositionCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.RelativeImagePositionCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.RelativeImagePositionCodeSequence));
            }
        }

        //C.8.20.4.1  GeneralAnatomyMandatoryMacro Attributes 
        public GeneralAnatomyMandatoryMacroIOD GeneralAnatomyMandatoryMacro
        {
            get
            {
                return new GeneralAnatomyMandatoryMacroIOD();
            }
        }

    }
}
