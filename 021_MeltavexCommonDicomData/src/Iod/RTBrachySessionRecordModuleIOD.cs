/*
 * Exposes the brachytherapy session record attributes held in an ElementList as typed properties,
 * each reading or writing one DICOM tag through the IODLegacy helpers. String setters refuse null
 * and store the text under a fixed value representation, so callers cannot choose the VR used for
 * a tag. The two sequence properties add an empty SQ element when their tag is missing, so merely
 * reading them can add a tag to the underlying list. OperatorsName is read-only here and comes
 * back as a list of person names.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Brachytherapy Session Record Module
    /// C.8.8.31.6
    /// </summary>
    public sealed class RTBrachySessionRecordModuleIOD : IODLegacy
    {
        /// <summary>
        /// RTBrachySessionRecordModuleIOD default constructor
        /// </summary>
        public RTBrachySessionRecordModuleIOD() : base() { }

        /// <summary>
        /// RTBrachySessionRecordModuleIOD constructor
        /// </summary>
        /// <param name="elist">Element list to use</param>
        public RTBrachySessionRecordModuleIOD(ElementList elist) : base(elist) { }

        /// <summary>
        /// OperatorsName
        /// </summary>
        public PersonNameList OperatorsName
        {
            get
            {
                // Read-only: the names come back as a PersonNameList from the base helper, and
                // this module has no setter, unlike the ion beams session record, which exposes a
                // single settable PersonName for the same tag.
                return GetPersonNameList(VrDictionary.Tags.OperatorsName);
            }
        }

        /// <summary>
        /// ReferencedFractionGroupNumber
        /// </summary>
        public string ReferencedFractionGroupNumber
        {
            get { return GetString(VrDictionary.Tags.ReferencedFractionGroupNumber); }
            set
            {
                // Null is rejected before anything is written, so a failed set leaves the list as
                // it was; the number is kept as text and passed on with VR IS, so "2" is handed to
                // SetString exactly as given, with no parsing in this setter.
                if (value == null)
                    throw new ArgumentNullException("value");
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
                // Same pattern as the group number: the planned fraction count is a string,
                // checked only for null and written with VR IS.
                SetString(VrDictionary.Tags.NumberOfFractionsPlanned, VR.IS, value);
            }
        }

        /// <summary>
        /// BrachyTreatmentTechnique
        /// </summary>
        public string BrachyTreatmentTechnique
        {
            get { return GetString(VrDictionary.Tags.BrachyTreatmentTechnique); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Stored as a code string (CS); apart from the null check the text goes through
                // unchanged, so an empty string is accepted.
                SetString(VrDictionary.Tags.BrachyTreatmentTechnique, VR.CS, value);
            }
        }

        /// <summary>
        /// BrachyTreatmentType
        /// </summary>
        public string BrachyTreatmentType
        {
            get { return GetString(VrDictionary.Tags.BrachyTreatmentType); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.BrachyTreatmentType, VR.CS, value);
            }
        }

        /// <summary>
        /// RecordedSourceSequence
        /// </summary>
        public RecordedSourceSequenceIOD RecordedSourceSequence
        {
            get
            {
                // When the tag is absent an empty SQ element is added first, so the Get below has
                // an element to return; reading this property therefore adds the tag to the list
                // when it was missing.
                if (!elist.Exists(VrDictionary.Tags.RecordedSourceSequence))
                    elist.Add(new Element(VrDictionary.Tags.RecordedSourceSequence, VR.SQ));

                return new RecordedSourceSequenceIOD(elist.Get(VrDictionary.Tags.RecordedSourceSequence));
            }
        }

        /// <summary>
        /// TreatmentSessionApplicationSetupSequence
        /// </summary>
        public TreatmentSessionApplicationSetupSequenceIOD TreatmentSessionApplicationSetupSequence
        {
            get
            {
                // Same create-on-read rule as RecordedSourceSequence: if the tag is missing, an
                // empty SQ element is added, then fetched and wrapped in
                // TreatmentSessionApplicationSetupSequenceIOD.
                if (!elist.Exists(VrDictionary.Tags.TreatmentSessionApplicationSetupSequence))
                    elist.Add(new Element(VrDictionary.Tags.TreatmentSessionApplicationSetupSequence, VR.SQ));

                return new TreatmentSessionApplicationSetupSequenceIOD(elist.Get(VrDictionary.Tags.TreatmentSessionApplicationSetupSequence));
            }
        }

    }
}
