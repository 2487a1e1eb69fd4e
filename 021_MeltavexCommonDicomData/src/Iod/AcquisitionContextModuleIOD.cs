/*
 * Exposes an element list's acquisition context sequence and description as typed properties.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Acquisition Context Module
    /// </summary>
    public sealed class AcquisitionContextModuleIOD : IODLegacy
    {
        public AcquisitionContextModuleIOD()
            : base()
        {
        }

        public AcquisitionContextModuleIOD(ElementList el)
            : base(el)
        {
        }

        public AcquisitionContextSequenceIOD  AcquisitionContextSequence
        {
            get 
            {
                // The SQ element is created empty when absent, so the getter always returns a
                // wrapper; each call builds a new AcquisitionContextSequenceIOD over the same
                // stored element.
                if (!elist.Exists(VrDictionary.Tags.AcquisitionContextSequence))
                    elist.Add(new Element(VrDictionary.Tags.AcquisitionContextSequence, VR.SQ));
               return new AcquisitionContextSequenceIOD (this.elist.Get(VrDictionary.Tags.AcquisitionContextSequence));
               
            }

        }

        public string AcquisitionContextDescription
        {
            get { return GetString(VrDictionary.Tags.AcquisitionContextDescription); }
            set 
            {
                // Null is rejected here before it reaches SetString, and the text is stored with
                // VR ST.
                if (value == null)
                    throw new ArgumentNullException("value");
                
                SetString(VrDictionary.Tags.AcquisitionContextDescription,VR.ST,value); 
            }
        }
     
    } // AcquisitionContextModuleIOD

} // Meltavex.Common.DicomData.Iod
