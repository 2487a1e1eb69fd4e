/*
 * Exposes the SOP Common Module attributes of a DICOM dataset as typed properties over the element
 * list given to the base class. Each attribute has a Has property that only tests whether its tag
 * exists, and a value property that reads and writes through the inherited Get/Set helpers, keyed
 * by a VrDictionary tag. The character set and sequence properties work differently: their getters
 * add an empty element when the tag is absent and then wrap it, so just reading one changes the
 * dataset. Scalar getters leave the absent case to the helpers, so test the Has property first
 * when absence matters.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
    //PS 3.3 C.12.1 SOP Common Module
    public class SOPCommonModuleIOD : IODLegacy
    {
        public SOPCommonModuleIOD()
        {
        }
        /// <summary>
        /// Binds the module to the given list through the base constructor; every property then
        /// reads and writes through the base's list.
        /// </summary>
        public SOPCommonModuleIOD(ElementList elist)
            : base(elist)
        {
        }
        /// <summary>
        /// Only queries the list. Unlike the sequence getters further down, it never adds an
        /// element.
        /// </summary>
        public bool HasSOPClassUID
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.SopClassUid);
            }
        }
        /// <summary>
        /// Read as an AbstractSyntax through GetASN but written through SetUid, so the getter and
        /// setter use different helpers for the same UID-valued tag.
        /// </summary>
        public AbstractSyntax SOPClassUID
        {
            get
            {
                return GetASN(VrDictionary.Tags.SopClassUid);
            }
            set
            {
                SetUid(VrDictionary.Tags.SopClassUid, value);
            }
        }
        public bool HasSOPInstanceUID
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.SopInstanceUid);
            }
        }
        /// <summary>
        /// A plain Uid on both sides, unlike the class UID above, which reads back as an
        /// AbstractSyntax.
        /// </summary>
        public Uid SOPInstanceUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.SopInstanceUid);
            }
            set
            {
                SetUid(VrDictionary.Tags.SopInstanceUid, value);
            }
        }
        public bool HasSpecificCharacterSet
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.SpecificCharacterSet);
            }
        }
        /// <summary>
        /// Get-only. If the tag is missing, an empty CS element is added first, so the returned
        /// CharacterSet wraps an element that is now in the list. Reading this on a dataset without
        /// the tag therefore adds the element as a side effect.
        /// </summary>
        public CharacterSet SpecificCharacterSet
        {
            get
            {
                if (!this.elist.Exists(VrDictionary.Tags.SpecificCharacterSet))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.SpecificCharacterSet, VR.CS));
                }
                return new CharacterSet(this.elist.Get(VrDictionary.Tags.SpecificCharacterSet));
            }
        }
        public bool HasInstanceCreationDate
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.InstanceCreationDate);
            }
        }
        public DateTime InstanceCreationDate
        {
            get
            {
                return GetDate(VrDictionary.Tags.InstanceCreationDate);
            }
            set
            {
                SetDate(VrDictionary.Tags.InstanceCreationDate, value);
            }
        }
        public bool HasInstanceCreationTime
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.InstanceCreationTime);
            }
        }
        public DateTime InstanceCreationTime
        {
            get
            {
                return GetTime(VrDictionary.Tags.InstanceCreationTime);
            }
            set
            {
                SetTime(VrDictionary.Tags.InstanceCreationTime, value);
            }
        }
        /// <summary>
        /// The getter merges the separate date and time tags into one DateTime through
        /// GetCombinedDateTime. The setter passes the same DateTime to both SetDate and SetTime, so
        /// the two tags are always overwritten together and cannot drift apart through this
        /// property.
        /// </summary>
        public DateTime InstanceCreationDateTime
        {
            get
            {
                return GetCombinedDateTime(VrDictionary.Tags.InstanceCreationDate, VrDictionary.Tags.InstanceCreationTime);
            }
            set
            {
                SetDate(VrDictionary.Tags.InstanceCreationDate, value);
                SetTime(VrDictionary.Tags.InstanceCreationTime, value);
            }
        }
        public bool HasInstanceCreatorUID
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.InstanceCreatorUid);
            }
        }
        public Uid InstanceCreatorUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.InstanceCreatorUid);
            }
            set
            {
                SetUid(VrDictionary.Tags.InstanceCreatorUid, value);
            }
        }
        public bool HasRelatedGeneralSOPClassUID
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.RelatedGeneralSopClassUid);
            }
        }
        /// <summary>
        /// Same read-as-AbstractSyntax, write-through-SetUid pairing as SOPClassUID.
        /// </summary>
        public AbstractSyntax RelatedGeneralSOPClassUID
        {
            get
            {
                return GetASN(VrDictionary.Tags.RelatedGeneralSopClassUid);
            }
            set
            {
                SetUid(VrDictionary.Tags.RelatedGeneralSopClassUid, value);
            }
        }
        public bool HasOriginalSpecializedSOPClassUID
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.OriginalSpecializedSopClassUid);
            }
        }
        /// <summary>
        /// Follows the same UID pattern as the other class UID properties in this module.
        /// </summary>
        public AbstractSyntax OriginalSpecializedSOPClassUID
        {
            get
            {
                return GetASN(VrDictionary.Tags.OriginalSpecializedSopClassUid);
            }
            set
            {
                SetUid(VrDictionary.Tags.OriginalSpecializedSopClassUid, value);
            }
        }
        public bool HasCodingSchemeIdentificationSequence
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.CodingSchemeIdentificationSequence);
            }
        }
        /// <summary>
        /// Adds an empty SQ element when the tag is absent, so there is always an element to wrap.
        /// Use HasCodingSchemeIdentificationSequence to test presence without that side effect.
        /// </summary>
        public CodingSchemeIdentificationSequenceIOD CodingSchemeIdentificationSequence
        {
            get
            {
                if (!this.elist.Exists(VrDictionary.Tags.CodingSchemeIdentificationSequence))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.CodingSchemeIdentificationSequence,VR.SQ));
                }
                return new CodingSchemeIdentificationSequenceIOD(this.elist.Get(VrDictionary.Tags.CodingSchemeIdentificationSequence));
            }
        }
        public bool HasTimezoneOffsetFromUTC
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.TimeZoneOffsetFromUtc);
            }
        }
        /// <summary>
        /// Kept as raw text rather than parsed into an offset. The setter only rejects null before
        /// handing the string to SetString as SH.
        /// </summary>
        public string TimezoneOffsetFromUTC
        {
            get
            {
                return GetString(VrDictionary.Tags.TimeZoneOffsetFromUtc);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.TimeZoneOffsetFromUtc, VR.SH, value);
            }
        }
        public bool HasContributingEquipmentSequence
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.ContributingEquipmentSequence);
            }
        }
        /// <summary>
        /// Same create-on-read pattern as the other sequences: an empty SQ element is added if
        /// missing, then wrapped.
        /// </summary>
        public ContributingEquipmentSequenceIOD ContributingEquipmentSequence
        {
            get
            {
                if (!this.elist.Exists(VrDictionary.Tags.ContributingEquipmentSequence))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.ContributingEquipmentSequence, VR.SQ));
                }
                return new ContributingEquipmentSequenceIOD(this.elist.Get(VrDictionary.Tags.ContributingEquipmentSequence));
            }
        }
        public bool HasInstanceNumber
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.InstanceNumber);
                
            }
        }
        /// <summary>
        /// Read and written as an int through the integer helpers.
        /// </summary>
        public int InstanceNumber
        {
            get
            {
                return GetInteger(VrDictionary.Tags.InstanceNumber);
            }
            set
            {
                SetInteger(VrDictionary.Tags.InstanceNumber, value);
            }
        }

        public bool HasSOPInstanceStatus
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.SopInstanceStatus);
            }
        }
        /// <summary>
        /// Trims and upper-cases the stored code before matching, so " ao" or "Ao " both map to AO.
        /// Any other text, including a value that is empty after trimming, ends in the
        /// ApplicationException.
        /// </summary>
        public SopInstanceStatusTypes SOPInstanceStatus
        {
            get
            {
                string temp =  GetString(VrDictionary.Tags.SopInstanceStatus);
                temp = temp.Trim().ToUpper();
                if (temp == "NS")
                {
                    return SopInstanceStatusTypes.NS;
                }
                if (temp == "OR")
                {
                    return  SopInstanceStatusTypes.OR;
                }
                if (temp == "AO")
                {
                    return SopInstanceStatusTypes.AO;
                }
                if (temp == "AC")
                {
                    return SopInstanceStatusTypes.AC;
                }
                throw new ApplicationException("Invalid Status for SOP Instance Status");
            }
            set
            {
                // Writes the enum member's name as the CS text; for example,
                // SopInstanceStatusTypes.OR becomes "OR", which is exactly the form the getter
                // parses back.
                SetString(VrDictionary.Tags.SopInstanceStatus, VR.CS, value.ToString());
            }
        }
        public bool HasSOPAuthorizationDateAndTime
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.SopAuthorizationDateTime);
            }
        }
        /// <summary>
        /// A single combined date-time tag, unlike instance creation, which is split across
        /// separate date and time tags.
        /// </summary>
        public DateTime SOPAuthorizationDateAndTime
        {
            get
            {
                return GetDateTime(VrDictionary.Tags.SopAuthorizationDateTime);
            }
            set
            {
                SetDateTime(VrDictionary.Tags.SopAuthorizationDateTime, value);
            }
        }
        public bool HasSOPAuthorizaationComment
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.SopAuthorizationComment);
            }
        }
        /// <summary>
        /// Stored as LT after a null check, so long free text is accepted.
        /// </summary>
        public string SOPAuthorizationComment
        {
            get
            {
                return GetString(VrDictionary.Tags.SopAuthorizationComment);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.SopAuthorizationComment, VR.LT, value);
            }
        }
        public bool HasAuthorizationEquipmentCertificationNumber
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.AuthorizationEquipmentCertificationNumber);
            }
        }
        /// <summary>
        /// Stored as LO after a null check.
        /// </summary>
        public string AuthorizationEquipmentCertificationNumber
        {
            get
            {
                return GetString(VrDictionary.Tags.AuthorizationEquipmentCertificationNumber);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.AuthorizationEquipmentCertificationNumber, VR.LO, value);
            }
        }
        public bool HasMACParametersSequence
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.MacParametersSequenceRetired);
                
            }
        }
        /// <summary>
        /// Uses the retired-tag constant for the existence check, the added element and the lookup
        /// alike, and creates the element empty on first read like the other sequences.
        /// </summary>
        public MACParametersSequenceIOD MACParametersSequence
        {
            get
            {
                if (!this.elist.Exists(VrDictionary.Tags.MacParametersSequenceRetired))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.MacParametersSequenceRetired, VR.SQ));
                }
                return new MACParametersSequenceIOD(this.elist.Get(VrDictionary.Tags.MacParametersSequenceRetired));
            }
        }
        public bool HasDigitalSignaturesSequence
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.DigitalSignaturesSequence);
            }
        }
        /// <summary>
        /// Reading adds an empty SQ element if none exists, then wraps the element from the list.
        /// </summary>
        public DigitalSignaturesSequenceIOD DigitalSignaturesSequence
        {
            get 
            {
                if (!this.elist.Exists(VrDictionary.Tags.DigitalSignaturesSequence))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.DigitalSignaturesSequence, VR.SQ));
                }
                return new DigitalSignaturesSequenceIOD(this.elist.Get(VrDictionary.Tags.DigitalSignaturesSequence));
            }
        }
        public bool HasEncryptedAttributesSequence
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.EncryptedAttributesSequence);
            }
        }
        /// <summary>
        /// Same create-on-read behaviour as DigitalSignaturesSequence.
        /// </summary>
        public EncryptedAttributesSequenceIOD EncryptedAttributesSequence
        {
            get
            {
                if (!this.elist.Exists(VrDictionary.Tags.EncryptedAttributesSequence))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.EncryptedAttributesSequence, VR.SQ));
                }
                return new EncryptedAttributesSequenceIOD(this.elist.Get(VrDictionary.Tags.EncryptedAttributesSequence));
            }
        }
        public bool HasOriginalAttributesSequence
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.OriginalAttributesSequence);
            }
        }
        /// <summary>
        /// An empty SQ element is added when the tag is missing, so the wrapper never receives a
        /// lookup for an absent tag.
        /// </summary>
        public OriginalAttributesSequenceIOD OriginalAttributesSequence
        {
            get
            {
                if (!this.elist.Exists(VrDictionary.Tags.OriginalAttributesSequence))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.OriginalAttributesSequence, VR.SQ));
                }
                return new OriginalAttributesSequenceIOD(this.elist.Get(VrDictionary.Tags.OriginalAttributesSequence));
            }
        }
        public bool HasHL7StructuredDocumentReferenceSequence
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.HL7StructuredDocumentReferenceSequence);
            }
        }
        /// <summary>
        /// Last of the create-on-read sequence properties;
        /// HasHL7StructuredDocumentReferenceSequence is the query-only check.
        /// </summary>
        public HL7StructuredDocumentReferenceSequenceIOD HL7StructuredDocumentReferenceSequence
        {
            get
            {
                if (!this.elist.Exists(VrDictionary.Tags.HL7StructuredDocumentReferenceSequence))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.HL7StructuredDocumentReferenceSequence, VR.SQ));
                }
                return new HL7StructuredDocumentReferenceSequenceIOD(this.elist.Get(VrDictionary.Tags.HL7StructuredDocumentReferenceSequence));
            }
        }

    }
}
