/*
 * Softcopy Presentation LUT Module view over an element list. LUTDescriptor uses the
 * create-on-read pattern with a US element. LUTData returns the raw element, or null, and never
 * adds one. PresentationLUTSequence is handed off to GetReferencedInstanceIOD.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;
//PS 3.3 C.11.15
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class SoftcopyPresentationLUTModuleIOD : IODLegacy
    {
        public SoftcopyPresentationLUTModuleIOD()
        {
        }
        public SoftcopyPresentationLUTModuleIOD(ElementList el)
                            : base(el)
        {
        }

        public ReferencedInstanceIOD PresentationLUTSequence
        {
            get
            {
                return GetReferencedInstanceIOD(VrDictionary.Tags.PresentationLutSequence);
            }
        }
        /// <summary>
        /// Adds an empty US element when missing, then wraps it in a LUTDescriptorIOD.
        /// </summary>
        public LUTDescriptorIOD LUTDescriptor
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.LutDescriptor))
                {
                    elist.Add(new Element(VrDictionary.Tags.LutDescriptor, VR.US));
                }
                return new LUTDescriptorIOD(elist.Get(VrDictionary.Tags.LutDescriptor));
            }
        }
        public string LUTExplanation
        {
            get
            {
                return GetString(VrDictionary.Tags.LutExplanation);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.LutExplanation, VR.LO, value);
            }
        }
        /// <summary>
        /// Returns null when the tag is absent, so callers must check for it. Unlike LUTDescriptor,
        /// it never creates the element.
        /// </summary>
        public Element LUTData
        {
            get
            {
                if (elist.Exists(VrDictionary.Tags.LutData))
                {
                    return elist.Get(VrDictionary.Tags.LutData);
                }
                return null;
            }
        }
        /// <summary>
        /// Written as CS after a null check.
        /// </summary>
        public string PresentationLUTShape{
            get 
            { 
                return GetString(VrDictionary.Tags.PresentationLutShape);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.PresentationLutShape, VR.CS, value);
            }
        }
    }
}
