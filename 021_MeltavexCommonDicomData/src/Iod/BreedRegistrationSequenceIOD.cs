/*
 * Wraps one breed registration item over the SQIOD element: a registration number string and a
 * nested registry code sequence, which is created on first read.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
        public sealed class BreedRegistrationSequenceIOD : SQIOD
    {
        public BreedRegistrationSequenceIOD ():base (VrDictionary.Tags.BreedRegistrationSequence){}

        public BreedRegistrationSequenceIOD (Element e):base(e)
        {
            // Null or wrongly tagged elements are rejected after base(e) has run.
            if (e==null){throw new ArgumentNullException("e");}
            if (e.Tag != VrDictionary.Tags.BreedRegistrationSequence){throw new ApplicationException("Invalid Element for Breed_Registration_Sequence");}
        }
                public string BreedRegistrationNumber
        {
            get {return GetString(VrDictionary.Tags.BreedRegistrationNumber);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BreedRegistrationNumber,VR.LO,value);}
        }
                public CodeSequenceMacroIOD BreedRegistryCodeSequence
        {
            // Adds an empty SQ element when the tag is missing, then wraps it in a
            // CodeSequenceMacroIOD, so reading always leaves the registry code sequence present.
            get{ if(!this.e.Exists(VrDictionary.Tags.BreedRegistryCodeSequence)){this.e.Add(new Element(VrDictionary.Tags.BreedRegistryCodeSequence,  VR.SQ));} return  new CodeSequenceMacroIOD (this.e.GetSequenceElement(VrDictionary.Tags.BreedRegistryCodeSequence));}
        }
    }
}
