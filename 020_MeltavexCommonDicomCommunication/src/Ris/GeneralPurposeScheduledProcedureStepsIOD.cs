namespace Meltavex.Common.DicomCommunications.Ris
{
	using Meltavex.Common.DicomData;
	using Meltavex.Common.DicomData.Iod;
	using static Meltavex.Common.DicomData.VrDictionary;
	using System;
	using System.Text;

	/// <summary>
	/// Provides access to the attributes of a General Purpose Scheduled Procedure Step
	/// </summary>
	public sealed class GeneralPurposeScheduledProcedureStepsIOD : IODLegacy
	{
		#region FIELDS
		/// <summary>
		/// Creates a new DicomData.ServiceClassIOD.GeneralPurposeScheduledProcedureStepsIOD using it's default constructor.\n
		/// Parent Element: null\n
		/// </summary>
		public GeneralPurposeScheduledProcedureStepsIOD()
		{
		}

		/// <summary>
		/// Creates a new DicomData.ServiceClassIOD.GeneralPurposeScheduledProcedureStepsIOD using base constructor.\n
		/// Parent Element: null\n
		/// </summary>
		public GeneralPurposeScheduledProcedureStepsIOD(ElementList el) : base(el)
		{
		}
		#endregion // FIELDS

		#region PROPERTIES
		/// <value>
		///     Gets the Uid associated with the TransactionUID field.
		///     Sets the TransactionUID field with the Uid value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Transaction Uid
		///     Tag:	    (0008 1195) [16 bits per field]
		///     VR:       UI - UID
		///     Multi:    NO
		///     Elements: Type 1C
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public Uid TransactionUID
		{
			// The property is named TransactionUID but reads and writes the
			// ReferencedTransactionUid tag; keep the getter and setter on the same tag.
			get { return GetUid(Tags.ReferencedGeneralPurposeScheduledProcedureStepTransactionUid); }
			set
			{
				SetUid(Tags.ReferencedGeneralPurposeScheduledProcedureStepTransactionUid, value);
			}
		}

		/// <value>
		///     Gets the Uid associated with the SOPClassUID field.
		///     Sets the SOPClassUID field with the Uid value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     SOP Class Uid
		///     Tag:	    (0008 0016) [16 bits per field]
		///     VR:       UI - UID
		///     Multi:    NO
		///     Elements: Type 1
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public AbstractSyntax SOPClassUID
		{
			// The getter reads this tag as an AbstractSyntax through GetASN, while the setter
			// writes it with SetUid; any change to either side must keep the two types compatible.
			get { return GetASN(Tags.SopClassUid); }
			set
			{
				SetUid(Tags.SopClassUid, value);
			}
		}

		/// <value>
		///     Gets the Uid associated with the SOPInstanceUID field.
		///     Sets the SOPInstanceUID field with the Uid value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     SOP Instance Uid
		///     Tag:	    (0008 0018) [16 bits per field]
		///     VR:       UI - UID
		///     Multi:    NO
		///     Elements: Type 1
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public Uid SOPInstanceUID
		{
			get { return GetUid(Tags.SopInstanceUid); }
			set
			{
				SetUid(Tags.SopInstanceUid, value);
			}
		}

		/// <value>
		///     Returns the tag collection object in the Object
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Specific Character Set
		///     Tag:	    (0008 0005) [16 bits per field]
		///     VR:       CS - Code String
		///     Multi:    NO
		///     Elements: Type 1C
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public CharacterSet SpecificCharacterSet
		{
			get
			{
				// Reading this property adds an empty Code String element when none exists, so a
				// read alone changes the element list.
				if (!elist.Exists(Tags.SpecificCharacterSet))
				{
					elist.Add(new Element(Tags.SpecificCharacterSet, VR.CS));
				}
				return new CharacterSet(elist.Get(Tags.SpecificCharacterSet));
			}
		}

		/// <value>
		///     Gets the DateTime associated with the InstanceCreationDate Element.
		///     Sets the InstanceCreationDate Element with the DateTime value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Instance Creation Date
		///     Tag:	    (0008 0012) [16 bits per field]
		///     VR:       DA
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public DateTime InstanceCreationDate
		{
			get { return GetDate(Tags.InstanceCreationDate); }
			set
			{
				SetDate(Tags.InstanceCreationDate, value);
			}
		}

		/// <value>
		///     Gets the DateTime associated with the InstanceCreationTime Element.
		///     Sets the InstanceCreationTime Element with the DateTime value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Instance Creation Time
		///     Tag:	    (0008 0013) [16 bits per field]
		///     VR:       TM
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public DateTime InstanceCreationTime
		{
			get { return GetTime(Tags.InstanceCreationTime); }
			set 
			{
				SetTime(Tags.InstanceCreationTime, value);
			}
		}

		/// <value>
		///     Gets the DateTime associated with the combined Instance Creation Date/Time Elements.
		///     Sets the Instance Creation Date/Time Elements with the DateTime value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Instance Creation Date
		///     Tag:	    (0008 0012) [16 bits per field]
		///     VR:       DA
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		///     \n
		///     DICOM Tag Information:
		///     Name:     Instance Creation Time
		///     Tag:	    (0008 0013) [16 bits per field]
		///     VR:       TM
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public DateTime InstanceCreationDateTime
		{
			// The date and time come from two separate elements and are merged into one value; if
			// only one of them is present, the result depends on how GetCombinedDateTime handles
			// the missing part.
			get { return GetCombinedDateTime(Tags.InstanceCreationDate, Tags.InstanceCreationTime); }
			set 
			{
                // One DateTime fills both elements: the date part goes to the Date tag and the
                // time of day to the Time tag. For example, 14 March, 09:30 stores that day in the
                // Date tag and 09:30 in the Time tag.
                SetDate(Tags.InstanceCreationDate, value);
                SetTime(Tags.InstanceCreationTime, value);
			}
		}

		/// <value>
		///     Gets the Uid associated with the InstanceCreatorUID field.
		///     Sets the InstanceCreatorUID field with the Uid value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Instance Creator UID
		///     Tag:	    (0008 0014) [16 bits per field]
		///     VR:       UI - UID
		///     Multi:    NO
		///     Elements: Type 1C
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public Uid InstanceCreatorUID
		{
			get { return GetUid(Tags.InstanceCreatorUid); }
			set
			{
				SetUid(Tags.InstanceCreatorUid, value);
			}
		}

		/// <value>
		///     Gets the AbstractSyntax associated with the RelatedGeneralSOPClassUID field.
		///     Sets the RelatedGeneralSOPClassUID field with the value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Related General SOP Class UID
		///     Tag:	    (0008 001A) [16 bits per field]
		///     VR:       UI
		///     Multi:    YES
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public AbstractSyntax RelatedGeneralSOPClassUID
		{
			get { return GetASN(Tags.RelatedGeneralSopClassUid); }
			set { SetUid(Tags.RelatedGeneralSopClassUid, value); }
		}

		/// <value>
		///     Gets the AbstractSyntax associated with the OriginalSpecializedSOPClassUID field.
		///     Sets the OriginalSpecializedSOPClassUID field with the value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Original Specialized SOP Class UID
		///     Tag:	    (0008 001B) [16 bits per field]
		///     VR:       UI
		///     Multi:    YES
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public AbstractSyntax OriginalSpecializedSOPClassUID
		{
			get { return GetASN(Tags.OriginalSpecializedSopClassUid); }
			set { SetUid(Tags.OriginalSpecializedSopClassUid, value); }
		}

		/// <value>
		///     Returns the Coding Scheme Identification Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.CodingSchemeIdentificationSequenceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Coding Scheme Identification Sequence
		///     Tag:	    (0008 0110) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 1
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.CodingSchemeIdentificationSequenceIOD
		/// </Notes>
		public CodingSchemeIdentificationSequenceIOD CodingSchemeIdentificationSequence
		{
			get
			{
				// Reading this property adds an empty sequence element when none exists, so the
				// returned wrapper always has an element to work on. This also means a read alone
				// changes the element list.
				if (!elist.Exists(Tags.CodingSchemeIdentificationSequence))
				{
					elist.Add(new Element(Tags.CodingSchemeIdentificationSequence, VR.SQ));
				}
				return new CodingSchemeIdentificationSequenceIOD(elist.Get(Tags.CodingSchemeIdentificationSequence));
			}
		}

		/// <value>
		///     Gets the string associated with the TimezoneOffsetFromUTC field.
		///     Sets the TimezoneOffsetFromUTC field with the value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Timezone Offset From UTC
		///     Tag:	    (0008 0201) [16 bits per field]
		///     VR:       SH
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public string TimezoneOffsetFromUTC
		{
			get { return GetString(Tags.TimeZoneOffsetFromUtc); }
			set
			{
				// A null is rejected outright instead of clearing the element; to store an empty
				// value, pass an empty string.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(Tags.TimeZoneOffsetFromUtc, VR.SH, value);
			}
		}

		/// <value>
		///     Returns the ContributingEquipment Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.ContributingEquipmentSequenceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Contributing Equipment Sequence
		///     Tag:	    (0018 A001) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.ContributingEquipmentSequenceIOD
		/// </Notes>
		public ContributingEquipmentSequenceIOD ContributingEquipmentSequence
		{
			get
			{
				if (!elist.Exists(Tags.ContributingEquipmentSequence))
				{
					elist.Add(new Element(Tags.ContributingEquipmentSequence, VR.SQ));
				}
				return new ContributingEquipmentSequenceIOD(elist.Get(Tags.ContributingEquipmentSequence));
			}
		}

		/// <value>
		///     Gets the integer associated with the InstanceNumber Element.
		///     Sets the InstanceNumber Element with the integer value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Instance Number
		///     Tag:	    (0020 0013) [16 bits per field]
		///     VR:       IS - Integer String
		///     Multi:    NO
		///     Elements: Type 1
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public int InstanceNumber
		{
			get { return GetInteger(Tags.InstanceNumber); }
			set 
			{
				SetInteger(Tags.InstanceNumber, value);
			}
		}

		/// <value>
		///     Gets the status associated with the SOP Instance Status Element.
		///     Sets the SOP Instance Status Element with the value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     SOP Instance Status
		///     Tag:	    (0100 0410) [16 bits per field]
		///     VR:       CS
		///     Multi:    NO
		///     Elements: Type 1
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.SopInstanceStatusTypes
		/// </Notes>
		public SopInstanceStatusTypes SOPInstanceStatus
		{
			get
			{
				// The stored code is trimmed and upper-cased before matching, so " ns" and "NS"
				// both map to NonSpecific.
				string status = GetString(Tags.SopInstanceStatus);
				status = status.Trim().ToUpper();
				if (status == "NS")
				{
					return SopInstanceStatusTypes.NS;
				}
				else if (status == "OR")
				{
					return SopInstanceStatusTypes.OR;
				}
				else if (status == "AO")
				{
					return SopInstanceStatusTypes.AO;
				}
				else if (status == "AC")
				{
					return SopInstanceStatusTypes.AC;
				}
				else
				{
					// Any value outside the four known codes throws, and so does an empty or
					// missing element; callers that read this property must be ready for
					// ApplicationException.
					throw new System.ApplicationException("Invalid Status for SOP Instance Status");
				}
			}
			set
			{
				// The setter stores the enum member name from ToString, such as "NonSpecific", not
				// the two-letter code the getter matches, so a value written here will not read
				// back through the getter.
				SetString(Tags.SopInstanceStatus, VR.CS, value.ToString());
			}
		}

		/// <value>
		///     Gets the DateTime associated with the SOP Authorization Date & Time Element.
		///     Sets the SOP Authorization Date & Time Element with the value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     SOP Authorization Date & Time
		///     Tag:	    (0100 0420) [16 bits per field]
		///     VR:       DT - Date Time
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public DateTime SOPAuthorizationDateAndTime
		{
			get { return GetDateTime(Tags.SopAuthorizationDateTime); }
			set 
			{
				SetDateTime(Tags.SopAuthorizationDateTime, value);
			}
		}

		/// <value>
		///     Gets the string associated with the SOP Authorization Comment Element.
		///     Sets the SOP Authorization Comment Element with the value.
		/// </value>
		/// <Note>
		///     DICOM Tag Information:
		///     Name:     SOP Authorization Comment
		///     Tag:	    (0100 0424) [16 bits per field]
		///     VR:       LT
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Note>
		public string SOPAuthorizationComment
		{
			get { return GetString(Tags.SopAuthorizationComment); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(Tags.SopAuthorizationComment, VR.LT, value);
			}
		}

		/// <value>
		///     Gets the string associated with the Authorization Equipment Certification Number  Element.
		///     Sets the Authorization Equipment Certification Number Element with the value.
		/// </value>
		/// <Note>
		///     DICOM Tag Information:
		///     Name:     Authorization Equipment Certification Number
		///     Tag:	    (0100 0426) [16 bits per field]
		///     VR:       LO
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Note>
		public string AuthorizationEquipmentCertificationNumber
		{
			get { return GetString(Tags.AuthorizationEquipmentCertificationNumber); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(Tags.AuthorizationEquipmentCertificationNumber, VR.LO, value);
			}
		}

		/// <value>
		///     Returns the Encrypted Attributes Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.EncryptedAttributesSequenceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Encrypted Attributes Sequence
		///     Tag:	    (0400 0500) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.EncryptedAttributesSequenceIOD
		/// </Notes>
		public EncryptedAttributesSequenceIOD EncryptedAttributesSequence
		{
			get
			{
				if (!elist.Exists(Tags.EncryptedAttributesSequence))
				{
					elist.Add(new Element(Tags.EncryptedAttributesSequence, VR.SQ));
				}
				return new EncryptedAttributesSequenceIOD(elist.Get(Tags.EncryptedAttributesSequence));
			}
		}

		/// <value>
		///     Returns the Original Attributes Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.ReferencedInstanceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Original Attributes Sequence
		///     Tag:	    (0400 0561) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.ReferencedInstanceIOD
		/// </Notes>
		public ReferencedInstanceIOD OriginalAttributesSequence
		{
			get
			{
				if (!elist.Exists(Tags.OriginalAttributesSequence))
				{
					elist.Add(new Element(Tags.OriginalAttributesSequence, VR.SQ));
				}
				return new ReferencedInstanceIOD(elist.Get(Tags.OriginalAttributesSequence));
			}
		}

		/// <value>
		///     Returns the HL7 Structured Document Reference Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.HL7StructuredDocumentReferenceSequenceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     HL7 Structured Document Reference Sequence
		///     Tag:	    (0040 A390) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.HL7StructuredDocumentReferenceSequenceIOD
		/// </Notes>
		public HL7StructuredDocumentReferenceSequenceIOD HL7StructuredDocumentReferenceSequence
		{
			get
			{
				if (!elist.Exists(Tags.HL7StructuredDocumentReferenceSequence))
				{
					elist.Add(new Element(Tags.HL7StructuredDocumentReferenceSequence, VR.SQ));
				}
				return new HL7StructuredDocumentReferenceSequenceIOD(elist.Get(Tags.HL7StructuredDocumentReferenceSequence));
			}
		}

		/// <value>
		///     Gets the AbstractSyntax associated with the ReferencedSOPClassUID field.
		///     Sets the ReferencedSOPClassUID field with the value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Referenced SOP Class UID
		///     Tag:	    (0008 1150) [16 bits per field]
		///     VR:       UI
		///     Multi:    YES
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public AbstractSyntax ReferencedSOPClassUID
		{
			get { return GetASN(Tags.ReferencedSopClassUid); }
			set { SetUid(Tags.ReferencedSopClassUid, value); }
		}

		/// <value>
		///     Gets the Uid associated with the ReferencedSOPInstanceUID field.
		///     Sets the ReferencedSOPInstanceUID field with the Uid value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Referenced SOP Instance UID
		///     Tag:	    (0008 1155) [16 bits per field]
		///     VR:       UI - UID
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public Uid ReferencedSOPInstanceUID
		{
			get { return GetUid(Tags.ReferencedSopInstanceUid); }
			set { SetUid(Tags.ReferencedSopInstanceUid, value); }
		}

		/// <value>
		///     Gets the string associated with the HL7 Instance Identifier.
		///     Sets the HL7 Instance Identifier with the value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     HL7 Instance Identifier
		///     Tag:	    (0040 E001) [16 bits per field]
		///     VR:       ST - Short Text
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public string HL7InstanceIdentifier
		{
			get { return GetString(Tags.HL7InstanceIdentifier); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(Tags.HL7InstanceIdentifier, VR.ST, value);
			}
		}

		/// <value>
		///     Returns the string associated with the Retrieve URI.
		///     Sets the Retrieve URI with the value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Retrieve URI
		///     Tag:	    (0040 E010) [16 bits per field]
		///     VR:       UR
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public string RetrieveURI
		{
			get { return GetString(Tags.RetrieveURI); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(Tags.RetrieveURI, VR.UT, value);
			}
		}

		/// <value>
		///     Gets the Meltavex.DicomDataPersonName associated with the patient.
		///     Sets the patient with the Meltavex.DicomDataPersonName.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Patient's Name
		///     Tag:	    (0010 0010) [16 bits per field]
		///     VR:       PN
		///     Multi:    NO
		///     Elements: Type 2
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public PersonName PatientName
		{
			get { return GetPersonName(Tags.PatientsName); }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Only the FullName text of the PersonName is stored. The getter builds a new
                // PersonName from that string, so any other state on the object passed in is not
                // kept.
                SetString(Tags.PatientsName, VR.PN, value.FullName);
            }
		}

		/// <value>
		///     Gets the string associated with the Patients Identification.
		///     Sets the Patients Identification with the string.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Patient's ID
		///     Tag:	    (0010 0020) [16 bits per field]
		///     VR:       LO
		///     Multi:    NO
		///     Elements: Type 2
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public string PatientID
		{
			get { return GetString(Tags.PatientId); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(Tags.PatientId, VR.LO, value);
			}
		}

		/// <value>
		///     Gets the string associated with the Issuer of Patients Identification.
		///     Sets the Issuer of Patients Identification with the string.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Issuer of Patient ID
		///     Tag:	    (0010 0021) [16 bits per field]
		///     VR:       LO
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public string IssuerOfPatientID
		{
			get { return GetString(Tags.IssuerOfPatientId); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(Tags.IssuerOfPatientId, VR.LO, value);
			}
		}

		/// <value>
		///     Gets the DateTime associated with the patients Birth Date element.
		///     Sets the patients Birth Date element with the DateTime value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Patients Birth Date
		///     Tag:	    (0010 0030) [16 bits per field]
		///     VR:       DA
		///     Multi:    NO
		///     Elements: Type 2
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public DateTime PatientBirthDate
		{
			get { return GetDate(Tags.PatientsBirthDate); }
			set 
			{
				SetDate(Tags.PatientsBirthDate, value);
			}
		}

		/// <value>
		///     Gets the string associated with the patients sex.
		///     Sets the patients sex with the value.
		/// </value>
		/// <note>
		///     DICOM Tag Information:
		///     Name:     Patients Sex
		///     Tag:	    (0010 0040) [16 bits per field]
		///     VR:       CS
		///     Multi:    NO
		///     Elements: Type 2
		///     Parent:   null
		///     IOD Type: null
		/// </note>
		public string PatientSex
		{
			// The stored value is trimmed and upper-cased on read, so "m " reads as "M"; the
			// setter stores the text exactly as given.
			get { return GetString(Tags.PatientsSex).Trim().ToUpper(); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				SetString(Tags.PatientsSex, VR.CS, value.ToString());
			}
		}

		/// <value>
		///     Returns the Referenced Request Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.ReferencedRequestSequenceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Referenced Request Sequence
		///     Tag:	    (0040 A370) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.ReferencedRequestSequenceIOD
		/// </Notes>
		public ReferencedRequestSequenceIOD ReferencedRequestSequence
		{
			get
			{
				if (!elist.Exists(Tags.ReferencedRequestSequence))
				{
					elist.Add(new Element(Tags.ReferencedRequestSequence, VR.SQ));
				}
				return new ReferencedRequestSequenceIOD(elist.Get(Tags.ReferencedRequestSequence));
			}
		}

		/// <value>
		///     Gets the string associated with the General Purpose Scheduled Procedure Step Status element.
		///     Sets the string associated with the General Purpose Scheduled Procedure Step Status element.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     General Purpose Scheduled Procedure Step Status
		///     Tag:	    (0040 4001) [16 bits per field]
		///     VR:       CS
		///     Multi:    NO
		///     Elements: Type 1
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public string GeneralPurposeScheduledProcedureStepStatus
		{
			get { return GetString(Tags.GeneralPurposeScheduledProcedureStepStatus); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(Tags.GeneralPurposeScheduledProcedureStepStatus, VR.CS, value);
			}
		}

		/// <value>
		///     Gets the string associated with the General Purpose Scheduled Procedure Step Priority element.
		///     Sets the string associated with the General Purpose Scheduled Procedure Step Priority element.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     General Purpose Scheduled Procedure Step Priority
		///     Tag:	    (0040 4003) [16 bits per field]
		///     VR:       CS
		///     Multi:    NO
		///     Elements: Type 1
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public string GeneralPurposeScheduledProcedureStepPriority
		{
			get { return GetString(Tags.GeneralPurposeScheduledProcedureStepPriority); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
                SetString(Tags.GeneralPurposeScheduledProcedureStepPriority, VR.CS, value);
			}
		}

		/// <value>
		///     Gets the string associated with the Scheduled Procedure Step ID element.
		///     Sets the string associated with the Scheduled Procedure Step ID element.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Scheduled Procedure Step ID
		///     Tag:	    (0040 0009) [16 bits per field]
		///     VR:       SH
		///     Multi:    NO
		///     Elements: Type 1
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public string ScheduledProcedureStepID
		{
			get { return GetString(Tags.ScheduledProcedureStepId); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
                SetString(Tags.ScheduledProcedureStepId, VR.SH, value);
			}
		}

		/// <value>
		///     Gets the DateTime associated with the Scheduled Procedure Step Modification Date and Time element.
		///     Sets the Scheduled Procedure Step Modification Date and Time element with the DateTime value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Scheduled Procedure Step Modification Date and Time
		///     Tag:	    (0040 4010) [16 bits per field]
		///     VR:       DT
		///     Multi:    NO
		///     Elements: Type 1
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public System.DateTime ScheduledProcedureStepModificationDateandTime
		{
			get { return GetDateTime(Tags.ScheduledProcedureStepModificationDateTime); }
			set
			{
				SetDateTime(Tags.ScheduledProcedureStepModificationDateTime, value);
			}
		}

		/// <value>
		///     Returns the Scheduled Processing Applications Code Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Scheduled Processing Applications Code Sequence
		///     Tag:	    (0040 4004) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD
		/// </Notes>
		public CodeSequenceMacroIOD ScheduledProcessingApplicationsCodeSequence
		{
			get
			{
                if (!elist.Exists(Tags.ScheduledProcessingApplicationsCodeSequence))
				{
                    elist.Add(new Element(Tags.ScheduledProcessingApplicationsCodeSequence, VR.SQ));
				}
                return new CodeSequenceMacroIOD(elist.Get(Tags.ScheduledProcessingApplicationsCodeSequence));
			}
		}

		/// <value>
		///     Returns the Scheduled Station Name Code Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Scheduled Station Name Code Sequence
		///     Tag:	    (0040 4025) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD
		/// </Notes>
		public CodeSequenceMacroIOD ScheduledStationNameCodeSequence
		{
			get
			{
                if (!elist.Exists(Tags.ScheduledStationNameCodeSequence))
				{
					elist.Add(new Element(Tags.ScheduledStationNameCodeSequence, VR.SQ));
				}
                return new CodeSequenceMacroIOD(elist.Get(Tags.ScheduledStationNameCodeSequence));
			}
		}

		/// <value>
		///     Returns the Scheduled Station Class Code Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Scheduled Station Class Code Sequence
		///     Tag:	    (0040 4026) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD
		/// </Notes>
		public CodeSequenceMacroIOD ScheduledStationClassCodeSequence
		{
			get
			{
                if (!elist.Exists(Tags.ScheduledStationClassCodeSequence))
				{
					elist.Add(new Element(Tags.ScheduledStationClassCodeSequence, VR.SQ));
				}
                return new CodeSequenceMacroIOD(elist.Get(Tags.ScheduledStationClassCodeSequence));
			}
		}

		/// <value>
		///     Returns the Scheduled Station Geographic Location Code Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Scheduled Station Geographic Location Code Sequence
		///     Tag:	    (0040 4027) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD
		/// </Notes>
		public CodeSequenceMacroIOD ScheduledStationGeographicLocationCodeSequence
		{
			get
			{
				if (!elist.Exists(Tags.ScheduledStationGeographicLocationCodeSequence))
				{
					elist.Add(new Element(Tags.ScheduledStationGeographicLocationCodeSequence, VR.SQ));
				}
				return new CodeSequenceMacroIOD(elist.Get(Tags.ScheduledStationGeographicLocationCodeSequence));
			}
		}

		/// <value>
		///     Returns the Scheduled Human Performers Sequence Element wrapped in a
		///     ScheduledHumanPerformersSequenceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Scheduled Human Performers Sequence
		///     Tag:	    (0040 4034) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: ScheduledHumanPerformersSequenceIOD
		/// </Notes>
		public ScheduledHumanPerformersSequenceIOD ScheduledHumanPerformersSequence
		{
			get
			{
				if (!elist.Exists(Tags.ScheduledHumanPerformersSequence))
				{
					elist.Add(new Element(Tags.ScheduledHumanPerformersSequence, VR.SQ));
				}
				return new ScheduledHumanPerformersSequenceIOD(elist.Get(Tags.ScheduledHumanPerformersSequence));
			}
		}

		/// <value>
		///     Gets the DateTime associated with the Scheduled Procedure Step Start Date and Time element.
		///     Sets the Scheduled Procedure Step Start Date and Time element with the DateTime value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Scheduled Procedure Step Start Date and Time
		///     Tag:	    (0040 4005) [16 bits per field]
		///     VR:       DT
		///     Multi:    NO
		///     Elements: Type 2
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public System.DateTime ScheduledProcedureStepStartDateandTime
		{
			get { return GetDateTime(Tags.ScheduledProcedureStepStartDateTime); }
			set
			{
                SetDateTime(Tags.ScheduledProcedureStepStartDateTime, value);
			}
		}

		/// <value>
		///     Gets the DateTime associated with the Expected Completion Date and Time element.
		///     Sets the Expected Completion Date and Time element with the DateTime value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Expected Completion Date and Time
		///     Tag:	    (0040 4011) [16 bits per field]
		///     VR:       DT
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public System.DateTime ExpectedCompletionDateandTime
		{
			get { return GetDateTime(Tags.ExpectedCompletionDateTime); }
			set
			{
				SetDateTime(Tags.ExpectedCompletionDateTime, value);
			}
		}

		/// <value>
		///     Returns the Scheduled Workitem Code Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Scheduled Workitem Code Sequence
		///     Tag:	    (0040 4018) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD
		/// </Notes>
		public CodeSequenceMacroIOD ScheduledWorkitemCodeSequence
		{
			get
			{
				if (!elist.Exists(Tags.ScheduledWorkitemCodeSequence))
				{
					elist.Add(new Element(Tags.ScheduledWorkitemCodeSequence, VR.SQ));
				}
				return new CodeSequenceMacroIOD(elist.Get(Tags.ScheduledWorkitemCodeSequence));
			}
		}

		/// <value>
		///     Gets the string associated with the Comments on the Scheduled Procedure Step element.
		///     Sets the string associated with the Comments on the Scheduled Procedure Step element.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Comments on the Scheduled Procedure Step
		///     Tag:	    (0040 0400) [16 bits per field]
		///     VR:       LT
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public string CommentsOnTheScheduledProcedureStep
		{
			get { return GetString(Tags.CommentsOnTheScheduledProcedureStep); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(Tags.CommentsOnTheScheduledProcedureStep, VR.LT, value);
			}
		}

		/// <value>
		///     Returns the Referenced Performed Procedure Step Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.ReferencedInstanceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Referenced Performed Procedure Step Sequence
		///     Tag:	    (0008 1111) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.ReferencedInstanceIOD
		/// </Notes>
		public ReferencedInstanceIOD ReferencedPerformedProcedureStepSequence
		{
			get
			{
				if (!elist.Exists(Tags.ReferencedPerformedProcedureStepSequence))
				{
					elist.Add(new Element(Tags.ReferencedPerformedProcedureStepSequence, VR.SQ));
				}
				return new ReferencedInstanceIOD(elist.Get(Tags.ReferencedPerformedProcedureStepSequence));
			}
		}

		/// <value>
		///     Gets the bool value associated with the Input Availability Flag element.
		///     Sets the Input Availability Flag element with the bool value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Input Availability Flag
		///     Tag:	    (0040 4020) [16 bits per field]
		///     VR:       CS
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public bool InputAvailabilityFlag
		{
			get
			{
                // Only an exact "YES" after trimming and upper-casing reads as true; a missing
                // element, an empty value, "NO" or any other text all read as false.
                if (GetString(Tags.InputAvailabilityFlag).Trim().ToUpper() == "YES")
				{
					return true;
				}
                return false;
			}
			set
			{
				string strBool = value ? "YES" : "NO";
				// This setter calls elist.Add directly instead of a Set helper, so what happens
				// when the flag already exists depends on how ElementList.Add treats an existing
				// tag.
				elist.Add(new Element(Tags.InputAvailabilityFlag, VR.CS, strBool));
			}
		}

		/// <value>
		///     Returns the Input Information Sequence Element wrapped in a
		///     InputInformationSequenceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Input Information Sequence
		///     Tag:	    (0040 4021) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: InputInformationSequenceIOD
		/// </Notes>
		public InputInformationSequenceIOD InputInformationSequence
		{
			get
			{
				if (!elist.Exists(Tags.InputInformationSequence))
				{
					elist.Add(new Element(Tags.InputInformationSequence, VR.SQ));
				}
				return new InputInformationSequenceIOD(elist.Get(Tags.InputInformationSequence));
			}
		}

		/// <value>
		///     Returns the Relevant Information Sequence Element wrapped in a
		///     InputInformationSequenceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Relevant Information Sequence
		///     Tag:	    (0040 4022) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: InputInformationSequenceIOD
		/// </Notes>
		public InputInformationSequenceIOD RelevantInformationSequence
		{
			get
			{
				if (!elist.Exists(Tags.RelevantInformationSequence))
				{
					elist.Add(new Element(Tags.RelevantInformationSequence, VR.SQ));
				}
				return new InputInformationSequenceIOD(elist.Get(Tags.RelevantInformationSequence));
			}
		}

		/// <value>
		///     Gets the Uid associated with the StudyInstanceUID field.
		///     Sets the StudyInstanceUID field with the Uid value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Study Instance Uid
		///     Tag:	    (0020 000D) [16 bits per field]
		///     VR:       UI - UID
		///     Multi:    NO
		///     Elements: Type 1
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public Uid StudyInstanceUID
		{
			// The getter wraps the raw string in a new Uid even when the element is missing or
			// empty, while the setter rejects null.
			get { return new Uid(this.GetString(Tags.StudyInstanceUid)); }
			set
			{
				// A null is rejected outright instead of clearing the element.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// The Uid is stored through its ToString form with the UniqueIdentifier VR, unlike
				// the other Uid properties, which go through SetUid.
				SetString(Tags.StudyInstanceUid, VR.UI, value.ToString());
			}
		}

		/// <value>
		///     Gets the DateTime associated with the Study Date Element.
		///     Sets the Study Date Element with the DateTime value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Study Date
		///     Tag:	    (0008 0020) [16 bits per field]
		///     VR:       DA
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public System.DateTime StudyDate
		{
			get { return GetDate(Tags.StudyDate); }
			set
			{
				SetDate(Tags.StudyDate, value);
			}
		}

		/// <value>
		///     Gets the DateTime associated with the Study Time Element.
		///     Sets the Study Time Element with the DateTime value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Study Time
		///     Tag:	    (0008 0030) [16 bits per field]
		///     VR:       TM
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public System.DateTime StudyTime
		{
			get { return GetTime(Tags.StudyTime); }
			set
			{
				SetTime(Tags.StudyTime, value);
			}
		}

		/// <value>
		///     Gets the DateTime associated with the combined Study Date/Time Elements.
		///     Sets the Study Date/Time Elements with the DateTime value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Study Date
		///     Tag:	    (0008 0020) [16 bits per field]
		///     VR:       DA
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		///     \n
		///     DICOM Tag Information:
		///     Name:     Study Time
		///     Tag:	    (0008 0030) [16 bits per field]
		///     VR:       TM
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public System.DateTime StudyDateTime
		{
			// The date and time come from the separate Study Date and Study Time elements and are
			// merged into one value.
			get { return GetCombinedDateTime(Tags.StudyDate, Tags.StudyTime); }
			set
			{
				// One DateTime fills both elements, the date part in Study Date and the time of
				// day in Study Time; the two setter calls are independent of each other.
				SetDate(Tags.StudyDate, value);
				SetTime(Tags.StudyTime, value);
			}
		}

		/// <value>
		///     Gets the bool value associated with the Multiple Copies Flag element.
		///     Sets the Multiple Copies Flag element with the bool value.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Multiple Copies Flag
		///     Tag:	    (0040 4006) [16 bits per field]
		///     VR:       CS
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: null
		/// </Notes>
		public bool MultipleCopiesFlag
		{
			get
			{
                // Only an exact "YES" after trimming and upper-casing reads as true; a missing
                // element, an empty value or any other text reads as false.
                if (GetString(Tags.MultipleCopiesFlag).Trim().ToUpper() == "YES")
				{
					return true;
				}
                return false;
			}
			set
			{
				string strBool = value ? "YES" : "NO";
                // Like InputAvailabilityFlag, this writes through elist.Add directly, so an
                // existing flag is handled however ElementList.Add handles an existing tag.
                elist.Add(new Element(Tags.MultipleCopiesFlag, VR.CS, strBool));
			}
		}

		/// <value>
		///     Returns the Resulting General Purpose Performed Procedure Step Sequence Element wrapped in a
		///     Meltavex.Common.DicomData.Iod.ReferencedInstanceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Resulting General Purpose Performed Procedure Step Sequence
		///     Tag:	    (0040 4015) [16 bits per field]
		///     VR:       SQ - Sequence of Items
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: Meltavex.Common.DicomData.Iod.ReferencedInstanceIOD
		/// </Notes>
		public ReferencedInstanceIOD ResultingGeneralPurposePerformedProcedureStepSequence
		{
			get
			{
				if (!elist.Exists(Tags.ResultingGeneralPurposePerformedProcedureStepsSequence))
				{
					elist.Add(new Element(Tags.ResultingGeneralPurposePerformedProcedureStepsSequence, VR.SQ));
				}
				return new ReferencedInstanceIOD(elist.Get(Tags.ResultingGeneralPurposePerformedProcedureStepsSequence));
			}
		}

		/// <value>
		///     Returns the Actual Human Performers Sequence Element wrapped in a
		///     ScheduledHumanPerformersSequenceIOD, it returns
		///     an empty element list if the element is empty.
		/// </value>
		/// <Notes>
		///     DICOM Tag Information:
		///     Name:     Actual Human Performers Sequence
		///     Tag:	    (0040 4035) [16 bits per field]
		///     VR:       SQ
		///     Multi:    NO
		///     Elements: Type 3
		///     Parent:   null
		///     IOD Type: ScheduledHumanPerformersSequenceIOD
		/// </Notes>
		public ScheduledHumanPerformersSequenceIOD ActualHumanPerformersSequence
		{
			get
			{
				if (!elist.Exists(Tags.ActualHumanPerformersSequence))
				{
					elist.Add(new Element(Tags.ActualHumanPerformersSequence, VR.SQ));
				}
				return new ScheduledHumanPerformersSequenceIOD(elist.Get(Tags.ActualHumanPerformersSequence));
			}
		}
		#endregion //Propeties
	}
}
