/*
 * Reads and writes the patient attributes of an element list as typed properties, each tied to one
 * tag and VR. Plain values go through the IODLegacy helpers, such as GetString and SetString. List
 * and sequence getters wrap the stored element in a helper object, and most of them first add an
 * empty element of the right VR when it is missing. Each Has property only checks whether its tag
 * exists, so callers can test for an attribute without the side effect of the getters that create
 * it.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for PatientModuleIOD.
	/// </summary>
	/// <remarks>
	/// Warning: This class is owned by a wrapper dataset (or element list if not in a
	/// dataset). If you attempt to set non-standard (for instance non-dicom strings) you'll get
	/// an exception from the element list. If you wish higher level dicom awareness you'll need
	/// to create your own custom element list that only accepts valid 'accurate' dicom elements.
	/// This, for instance is exactly what the dataset is, so if you're working with datasets,
	/// don't sweat it. If you're working with element lists, you will need to subclass ElementList
	/// or create your own special wrapper classe(s).</remarks>
	public class PatientModuleIOD : IODLegacy
	{
		#region CONSTRUCTORS
		///<summary>Create a new or empty IOD, requires further initialization.</summary>
		/// <remarks>
		/// If you use this IOD a a wrapper by reference to an ElementList, you <b>must</b>
		/// initialize all there properties before you can use it in an ElementList.
		/// </remarks>
		public PatientModuleIOD() {}
		public PatientModuleIOD(ElementList elist)
			: base(elist)
		{
		}
		#endregion

		#region PROPERTIES

		/// <summary>
		/// Like every Has property in this class, this only asks the base element list whether the
		/// tag is present; it never adds the tag.
		/// </summary>
		public bool HasPatientName
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PatientsName);;
			}
		}
		
		public PersonName PatientName
		{
			get
			{
				return GetPersonName(VrDictionary.Tags.PatientsName);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				// Only the FullName string of the PersonName is stored, under the PN VR.
				SetString(VrDictionary.Tags.PatientsName, VR.PN, value.FullName);
			}
		}

		public bool HasPatientID
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PatientId);;
			}
		}
	
		public String PatientID
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientId);
			}
			set
			{
				// Null is refused before anything reaches the element list, as in each string
				// setter of this class.
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.PatientId, VR.LO, value);
			}
		}

		public bool HasIssuerOfPatientID
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.IssuerOfPatientId);;
			}
		}
 
		public String IssuerOfPatientID
		{
			get
			{
				return GetString(VrDictionary.Tags.IssuerOfPatientId);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.IssuerOfPatientId, VR.LO, value);
			}
		}
        
		public bool HasPatientBirthDate
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PatientsBirthDate);;
			}
		}

		public DateTime PatientBirthDate
		{
			get
			{
				// Only the birth date tag is read here; the birth time attribute is handled by
				// PatientBirthTime or PatientBirthDateTime.
				return GetDate(VrDictionary.Tags.PatientsBirthDate);
			}
			set
			{
				SetDate(VrDictionary.Tags.PatientsBirthDate, value);
			}
		}
		
		public DateTime PatientBirthDateTime
		{
			get
			{
				// The date and the time come from two separate attributes and are merged into one
				// DateTime by the base helper.
				return GetCombinedDateTime(VrDictionary.Tags.PatientsBirthDate, VrDictionary.Tags.PatientsBirthTime);
			}
			set
			{
				// The same DateTime is passed to both the date setter and the time setter, so one
				// assignment updates both birth attributes.
				SetDate(VrDictionary.Tags.PatientsBirthDate, value);
				SetTime(VrDictionary.Tags.PatientsBirthTime, value);
			}
		}
		
		public bool HasPatientSex
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PatientsSex);;
			}
		}

		public String PatientSex
		{
			get
			{
				// The stored code is trimmed and upper-cased before it is returned, so a stored "f
				// " reads as "F".
				return GetString(VrDictionary.Tags.PatientsSex).Trim().ToUpper();
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				// The value is written as given; no trimming or case change happens on the way in.
				SetString(VrDictionary.Tags.PatientsSex, VR.CS, value.ToString());
			}
		}
		
		public bool HasReferencedPatientSequence
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.ReferencedPatientSequence);;
			}
		}

		public ReferencedInstanceIOD ReferencedPatientSequence
		{
			get
			{
				return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedPatientSequence);
			}
		}

		public bool HasPatientBirthTime
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PatientsBirthTime);;
			}
		}

		public DateTime PatientBirthTime
		{
			get
			{
				// Only the birth time tag is passed, so the date attribute plays no part in this
				// value.
				return GetTime(VrDictionary.Tags.PatientsBirthTime);
			}
			set
			{
				SetTime(VrDictionary.Tags.PatientsBirthTime, value);
			}
		}
		
		public bool HasOtherPatientIDs
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.OtherPatientIds);
			}
		}

		public StringList OtherPatientIDs
		{
			get
			{
				// A missing element is added empty with the LO VR, so the returned StringList
				// wraps an element that is held in this list, and HasOtherPatientIDs reports it
				// from then on.
				if (!elist.Exists(VrDictionary.Tags.OtherPatientIds))
				{
					elist.Add(new Element(VrDictionary.Tags.OtherPatientIds, VR.LO));
				}
				return new StringList(elist.Get(VrDictionary.Tags.OtherPatientIds));
			}
		}

		public bool HasOtherPatientIDsSequence
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.OtherPatientIDsSequence);;
			}
		}

		public OtherPatientIDsSequenceIOD OtherPatientIDsSequence
		{
			get
			{
				// As in the code sequence and breed registration getters below, the sequence
				// element is created with the SQ VR on first read and is then wrapped in a new IOD
				// object.
				if (!elist.Exists(VrDictionary.Tags.OtherPatientIDsSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.OtherPatientIDsSequence, VR.SQ));
				}
				return new OtherPatientIDsSequenceIOD(elist.Get(VrDictionary.Tags.OtherPatientIDsSequence));
			}
		}

		public bool HasOtherPatientNames
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.OtherPatientNames);;
			}
		}

		public Meltavex.Common.DicomData.Iod.PersonNameList OtherPatientNames
		{
			get
			{
				// The person name list is obtained through the base helper rather than by creating
				// the element here.
				return GetPersonNameList(VrDictionary.Tags.OtherPatientNames);
			}
		}

		public bool HasEthnicGroup
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.EthnicGroup);;
			}
		}

		public String EthnicGroup
		{
			get
			{
				return GetString(VrDictionary.Tags.EthnicGroup);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				// Ethnic group is stored under SH, not LO like the identifiers, so the element
				// list receives it with that VR.
				SetString(VrDictionary.Tags.EthnicGroup, VR.SH, value);
			}
		}

		public bool HasPatientComments
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PatientComments);;
			}
		}

		public String PatientComments
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientComments);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.PatientComments, VR.LT, value);
			}
		}

		public bool HasPatientSpeciesDescription
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PatientsSpeciesDescription);;
			}
		}

		public String PatientSpeciesDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientsSpeciesDescription);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.PatientsSpeciesDescription, VR.LO, value);
			}
		}

		public bool HasPatientSpeciesCodeSequence
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PatientsSpeciesCodeSequence);;
			}
		}

		public CodeSequenceMacroIOD PatientSpeciesCodeSequence
		{
			get
			{
				// A missing code sequence is added empty with the SQ VR before it is wrapped in a
				// CodeSequenceMacroIOD; the breed and de-identification code sequences below
				// follow the same steps.
				if (!elist.Exists(VrDictionary.Tags.PatientsSpeciesCodeSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.PatientsSpeciesCodeSequence, VR.SQ));
				}
				return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PatientsSpeciesCodeSequence));
			}
		}

		public bool HasPatientBreedDescription
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PatientBreedDescription);
			}
		}

		public String PatientBreedDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientBreedDescription);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.PatientBreedDescription, VR.LO, value);
			}
		}

		public bool HasPatientBreedCodeSequence
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PatientBreedCodeSequence);
			}
		}

		public CodeSequenceMacroIOD PatientBreedCodeSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.PatientBreedCodeSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.PatientBreedCodeSequence, VR.SQ));
				}
				return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PatientBreedCodeSequence));
			}
		}
		
		public bool HasBreedRegistrationSequence
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.BreedRegistrationSequence);
			}
		}

		public BreedRegistrationSequenceIOD BreedRegistrationSequence
		{
			get
			{
				// These are the same create-then-wrap steps, yielding a
				// BreedRegistrationSequenceIOD over the stored element.
				if (!elist.Exists(VrDictionary.Tags.BreedRegistrationSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.BreedRegistrationSequence, VR.SQ));
				}
				return new BreedRegistrationSequenceIOD(elist.Get(VrDictionary.Tags.BreedRegistrationSequence));
			}
		}

		public bool HasResponsiblePerson
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.ResponsiblePerson);;
			}
		}

		public PersonName ResponsiblePerson
		{
			get
			{
				return GetPersonName(VrDictionary.Tags.ResponsiblePerson);
			}
			set
			{
				// As with PatientName, a null PersonName is refused and only its FullName string
				// is stored.
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.ResponsiblePerson, VR.PN, value.FullName);
			}
		}

		public bool HasResponsiblePersonRole
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.ResponsiblePersonRole);;
			}
		}

		public String ResponsiblePersonRole
		{
			get
			{
				return GetString(VrDictionary.Tags.ResponsiblePersonRole);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.ResponsiblePersonRole, VR.CS, value);
			}
		}

		public bool HasResponsibleOrganization
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.ResponsibleOrganization);;
			}
		}

		public String ResponsibleOrganization
		{
			get
			{
				return GetString(VrDictionary.Tags.ResponsibleOrganization);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.ResponsibleOrganization, VR.LO, value);
			}
		}

		public bool HasResponsibleOrganizationBreed
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.ResponsibleOrganizationBreed);
			}
		}

		public String ResponsibleOrganizationBreed
		{
			get
			{
				return GetString(VrDictionary.Tags.ResponsibleOrganizationBreed);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.ResponsibleOrganizationBreed, VR.LO, value);
			}
		}
		
		public bool HasPatientIdentityRemoved
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PatientIdentityRemoved);
			}
		}

		public bool PatientIdentityRemoved
		{
			get
			{
				// Only a stored "YES", after trimming and upper-casing, reads as true; "NO" or any
				// other text reads as false.
				if (GetString(VrDictionary.Tags.PatientIdentityRemoved).Trim().ToUpper() == "YES") return true;
				return false;
			}
			set
			{
				string val = value ? "YES" : "NO";
				// Unlike the other setters, this adds a new CS element on each call instead of
				// going through SetString, so what happens when the tag already exists is left to
				// ElementList.Add.
				elist.Add(new Element(VrDictionary.Tags.PatientIdentityRemoved, VR.CS, val));
			}
		}

		public bool HasDeIdentificationMethod
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.DeIdentificationMethod);
			}
		}

		public StringList DeIdentificationMethod
		{
			get
			{
				// The element can hold several LO values, so it is created empty when missing and
				// handed to a StringList for editing.
				if (!elist.Exists(VrDictionary.Tags.DeIdentificationMethod))
				{
					elist.Add(new Element(VrDictionary.Tags.DeIdentificationMethod, VR.LO));
				}
				return new StringList(elist.Get(VrDictionary.Tags.DeIdentificationMethod));
			}
		}

		public bool HasDeIdentificationMethodCodeSequence
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.DeIdentificationMethodCodeSequence);
			}
		}

		public CodeSequenceMacroIOD DeIdentificationMethodCodeSequence
		{
			get
			{
				// This getter creates the sequence in the same way as the other code sequences, so
				// checking HasDeIdentificationMethodCodeSequence first avoids adding it.
				if (!elist.Exists(VrDictionary.Tags.DeIdentificationMethodCodeSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.DeIdentificationMethodCodeSequence, VR.SQ));
				}
				return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.DeIdentificationMethodCodeSequence));
			}
		}
		#endregion
	}
}
