/*
 * Wraps one brachytherapy referenced dose reference item over the SQIOD element, with two string
 * properties: an IS reference number and a DS coefficient. Both setters throw on null, and neither
 * property parses its text.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
        public sealed class BrachyReferencedDoseReferenceSequenceIOD : SQIOD
    {
        public BrachyReferencedDoseReferenceSequenceIOD ():base (VrDictionary.Tags.BrachyReferencedDoseReferenceSequence){}

        public BrachyReferencedDoseReferenceSequenceIOD (Element e):base(e)
        {
            if (e==null){throw new ArgumentNullException("e");}
            // Accepts only the referenced dose reference sequence tag; any other tag gets
            // ApplicationException.
            if (e.Tag != VrDictionary.Tags.BrachyReferencedDoseReferenceSequence){throw new ApplicationException("Invalid Element for Brachy_Referenced_Dose_Reference_Sequence");}
        }
                public string ReferencedDoseReferenceNumber
        {
            get {return GetString(VrDictionary.Tags.ReferencedDoseReferenceNumber);}
            set {if (value==null){throw new ArgumentNullException("value");}
                // IS text naming a dose reference; nothing here checks that the referenced entry
                // exists.
                SetString(VrDictionary.Tags.ReferencedDoseReferenceNumber,VR.IS,value);}
        }
                public string CumulativeDoseReferenceCoefficient
        {
            get {return GetString(VrDictionary.Tags.CumulativeDoseReferenceCoefficient);}
            set {if (value==null){throw new ArgumentNullException("value");}
                // Coefficient is DS text, for example "0.5", passed to SetString unchanged.
                SetString(VrDictionary.Tags.CumulativeDoseReferenceCoefficient,VR.DS,value);}
        }
    }
}
