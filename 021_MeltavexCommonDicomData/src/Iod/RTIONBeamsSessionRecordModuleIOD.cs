/*
 * Exposes the ion beams session record attributes of an ElementList as typed properties. The
 * operator name is a single PersonName whose FullName is written as a PN string, while the
 * fraction numbers and dosimeter unit are plain strings stored with VR IS or CS after a null
 * check. The treatment session ion beam sequence is created empty on first read and then wrapped,
 * so reading it can add that tag to the list.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// RT Ion Beams Session Record Module
    /// C.8.8.30.6 RT IONBEAMS SESSION RECORD MODULE
    /// </summary>
    public sealed class RTIONBeamsSessionRecordModuleIOD : IODLegacy
    {
        /// <summary>
        /// RTIONBeamsSessionRecordModuleIOD default constructor
        /// </summary>
        public RTIONBeamsSessionRecordModuleIOD() : base() { }

        /// <summary>
        /// RTIONBeamsSessionRecordModuleIOD constructor
        /// </summary>
        /// <param name="elist">Element list to use</param>
        public RTIONBeamsSessionRecordModuleIOD(ElementList elist) : base(elist) { }

        /// <summary>
        /// OperatorsName
        /// </summary>
        public PersonName OperatorsName
        {
            // Unlike the brachy session record, which exposes a read-only list, this module
            // returns one PersonName and allows setting it.
            get { return GetPersonName(VrDictionary.Tags.OperatorsName); }
            set
            {
                // The null check has to come before value.FullName is read; without it a null
                // would throw NullReferenceException instead of ArgumentNullException.
                if (value == null)
                    throw new ArgumentNullException("value");
                // Only FullName is written, as the PN string for the tag.
                SetString(VrDictionary.Tags.OperatorsName, VR.PN, value.FullName);
            }
        }

        /// <summary>
        /// ReferencedFractionGroupNumber
        /// </summary>
        public string ReferencedFractionGroupNumber
        {
            get{return GetString(VrDictionary.Tags.ReferencedFractionGroupNumber);}
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Kept as a string and written with VR IS; no number parsing happens in this
                // setter.
                SetString(VrDictionary.Tags.ReferencedFractionGroupNumber, VR.IS, value);
            }
        }

        /// <summary>
        /// NumberOfFractionsPlanned
        /// </summary>
        public string NumberOfFractionsPlanned
        {
            get { return GetString(VrDictionary.Tags.NumberOfFractionsPlanned); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Planned fraction count, also a string stored with VR IS after the null check.
                SetString(VrDictionary.Tags.NumberOfFractionsPlanned, VR.IS, value);
            }
        }

        /// <summary>
        /// PrimaryDosimeterUnit
        /// </summary>
        public string PrimaryDosimeterUnit
        {
            get { return GetString(VrDictionary.Tags.PrimaryDosimeterUnit); }
            set { 
                // Same null-then-store pattern; the unit text is written as CS.
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.PrimaryDosimeterUnit, VR.CS, value);
            }
        }

        /// <summary>
        /// TreatmentSessionIonBeamSequence
        /// </summary>
        public TreatmentSessionIonBeamSequenceIOD TreatmentSessionIonBeamSequence
        {
            get
            {
                // Create-on-read: an empty SQ element is added when the tag is absent, so the
                // wrapper below always has an element to wrap.
                if (!elist.Exists(VrDictionary.Tags.TreatmentSessionIonBeamSequence))
                    elist.Add(new Element(VrDictionary.Tags.TreatmentSessionIonBeamSequence, VR.SQ));

                return new TreatmentSessionIonBeamSequenceIOD(elist.Get(VrDictionary.Tags.TreatmentSessionIonBeamSequence));
            }
        }
    }
}
