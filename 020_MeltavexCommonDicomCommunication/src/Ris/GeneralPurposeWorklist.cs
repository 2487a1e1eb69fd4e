/*
 * Exposes the attributes of a General Purpose Worklist item as typed properties over the element
 * list `elist` inherited from IODLegacy, grouped into scheduled step, study and patient
 * attributes. Scalar properties read and write through the base class helpers
 * (GetString/SetString, GetDate/SetDate and similar), with the VR for each tag chosen here on
 * write. Sequence and multi-value properties go through GetOrCreate, so reading one of them adds
 * an empty element to the item if the tag was absent, and the wrapper it returns edits that stored
 * element. The YES/NO flags bypass the setter helpers and add a new Element directly.
 */
using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Ris {
	/// <summary>
	/// General Purpose Worklist IOD.
	/// </summary>
	public sealed class GeneralPurposeWorklist : IODLegacy {
		/// <summary>
		/// Constructor for an empty worklist item.
		/// </summary>
		public GeneralPurposeWorklist() : base() {
		}

		/// <summary>
		/// Constructor for a worklist item based on a data object.
		/// </summary>
		/// <param name="el">Data for this IOD</param>
		public GeneralPurposeWorklist(ElementList el) : base(el) {
		}

		// ------------------------------------------------------------------

		public AbstractSyntax SOPClassUID {
			// The getter reads the tag through GetASN as an AbstractSyntax, while the setter casts
			// the value to Uid and stores it with SetUid, so the same tag is handled by two
			// different helpers.
			get {
				return GetASN(VrDictionary.Tags.SopClassUid);
			}
			set {
				SetUid(VrDictionary.Tags.SopClassUid, (Uid)value);
			}
		}

		public Uid SOPInstanceUID {
			get {
				return GetUid(VrDictionary.Tags.SopInstanceUid);
			}
			set {
				SetUid(VrDictionary.Tags.SopInstanceUid, value);
			}
		}

		public string GeneralPurposeScheduledProcedureStepStatus {
			get {
				return GetString(VrDictionary.Tags.GeneralPurposeScheduledProcedureStepStatus);
			}
			set {
				// Each string setter rejects null up front, so clearing a value must go through
				// the element list rather than assigning null here.
				if(value == null)
					throw new ArgumentNullException("value");

				// The VR is passed on every write (CS here, SH, LO, LT, PN or UI elsewhere), so
				// changing a property's VR means changing its setter only.
				SetString(VrDictionary.Tags.GeneralPurposeScheduledProcedureStepStatus, VR.CS, value);
			}
		}

		public bool InputAvailabilityFlag {
			get {
				// Trimming and uppercasing makes " yes" or "Yes" read as true; any other stored
				// text, including "NO", reads as false.
				return GetString(VrDictionary.Tags.InputAvailabilityFlag).Trim().ToUpper() == "YES";
			}
			set {
				string f = value ? "YES" : "NO";
				// The flag is written as the literal "YES" or "NO" by adding a new Element, not
				// via SetString; how an already present tag is handled is up to the element list's
				// Add.
				elist.Add(new Element(VrDictionary.Tags.InputAvailabilityFlag, VR.CS, f));
			}
		}

		public string GeneralPurposeScheduledProcedureStepPriority {
			get {
				return GetString(VrDictionary.Tags.GeneralPurposeScheduledProcedureStepPriority);
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.GeneralPurposeScheduledProcedureStepPriority, VR.CS, value);
			}
		}

		public string ScheduledProcedureStepID {
			get {
				return GetString(VrDictionary.Tags.ScheduledProcedureStepId);
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ScheduledProcedureStepId, VR.SH, value);
			}
		}

		public DateTime ScheduledProcedureStepModificationDateandTime {
			get {
				return GetDateTime(VrDictionary.Tags.ScheduledProcedureStepModificationDateTime);
			}
			set {
				SetDateTime(VrDictionary.Tags.ScheduledProcedureStepModificationDateTime, value);
			}
		}

		public CodeSequenceMacroIOD ScheduledWorkitemCodeSequence {
			get {
				// Going through GetCodeSequence means a missing sequence is created as an empty SQ
				// element on first read, so merely reading this property changes the item's
				// contents.
				return GetCodeSequence(VrDictionary.Tags.ScheduledWorkitemCodeSequence);
			}
		}

		public CodeSequenceMacroIOD ScheduledProcessingApplicationsCodeSequence {
			get {
				return GetCodeSequence(VrDictionary.Tags.ScheduledProcessingApplicationsCodeSequence);
			}
		}

		public CodeSequenceMacroIOD ScheduledStationNameCodeSequence {
			get {
				return GetCodeSequence(VrDictionary.Tags.ScheduledStationNameCodeSequence);
			}
		}

		public CodeSequenceMacroIOD ScheduledStationClassCodeSequence {
			get {
				return GetCodeSequence(VrDictionary.Tags.ScheduledStationClassCodeSequence);
			}
		}

		public CodeSequenceMacroIOD ScheduledStationGeographicLocationCodeSequence {
			get {
				return GetCodeSequence(VrDictionary.Tags.ScheduledStationGeographicLocationCodeSequence);
			}
		}

		public DateTime ScheduledProcedureStepStartDateandTime {
			get {
				return GetDateTime(VrDictionary.Tags.ScheduledProcedureStepStartDateTime);
			}
			set {
				SetDateTime(VrDictionary.Tags.ScheduledProcedureStepStartDateTime, value);
			}
		}

		public DateTime ExpectedCompletionDateandTime {
			get {
				return GetDateTime(VrDictionary.Tags.ExpectedCompletionDateTime);
			}
			set {
				SetDateTime(VrDictionary.Tags.ExpectedCompletionDateTime, value);
			}
		}

		public ScheduledHumanPerformersSequenceIOD ScheduledHumanPerformersSequence {
			get {
				// A new wrapper is built on every read, but each one wraps the same stored
				// element, so items added through one wrapper are seen through the next.
				return new ScheduledHumanPerformersSequenceIOD(GetOrCreate(VrDictionary.Tags.ScheduledHumanPerformersSequence, VR.SQ));
			}
		}

		public ReferencedInstanceIOD ReferencedPerformedProcedureStepSequence {
			get {
				return GetReferencedSequence(VrDictionary.Tags.ReferencedPerformedProcedureStepSequence);
			}
		}

		public InputInformationSequenceIOD InputInformationSequence {
			get {
				return new InputInformationSequenceIOD(GetOrCreate(VrDictionary.Tags.InputInformationSequence, VR.SQ));
			}
		}

		public InputInformationSequenceIOD RelevantInformationSequence {
			get {
				return new InputInformationSequenceIOD(GetOrCreate(VrDictionary.Tags.RelevantInformationSequence, VR.SQ));
			}
		}

		public ReferencedInstanceIOD ResultingGeneralPurposePerformedProcedureStepSequence {
			get {
				return GetReferencedSequence(VrDictionary.Tags.ResultingGeneralPurposePerformedProcedureStepsSequence);
			}
		}

		public ScheduledHumanPerformersSequenceIOD ActualHumanPerformersSequence {
			get {
				return new ScheduledHumanPerformersSequenceIOD(GetOrCreate(VrDictionary.Tags.ActualHumanPerformersSequence, VR.SQ));
			}
		}

		// ------------------------------------------------------------------

		public Uid StudyInstanceUID {
			get {
				// The UID is read as plain text and wrapped in a new Uid, and the setter stores
				// value.ToString() with VR UI through SetString, unlike SOPInstanceUID, which uses
				// GetUid/SetUid.
				return new Uid(GetString(VrDictionary.Tags.StudyInstanceUid));
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.StudyInstanceUid, VR.UI, value.ToString());
			}
		}

		public DateTime StudyDate {
			get {
				return GetDate(VrDictionary.Tags.StudyDate);
			}
			set {
				SetDate(VrDictionary.Tags.StudyDate, value);
			}
		}

		public DateTime StudyTime {
			get {
				return GetTime(VrDictionary.Tags.StudyTime);
			}
			set {
				SetTime(VrDictionary.Tags.StudyTime, value);
			}
		}

		public DateTime StudyDateTime {
			get {
				// Reading merges the separate date and time tags into one DateTime via
				// GetCombinedDateTime.
				return GetCombinedDateTime(VrDictionary.Tags.StudyDate, VrDictionary.Tags.StudyTime);
			}
			set {
				// Writing passes the same DateTime to SetDate and SetTime, so both StudyDate and
				// StudyTime are overwritten together from one value.
				SetDate(VrDictionary.Tags.StudyDate, value);
				SetTime(VrDictionary.Tags.StudyTime, value);
			}
		}

		public bool MultipleCopiesFlag {
			get {
				return GetString(VrDictionary.Tags.MultipleCopiesFlag).Trim().ToUpper() == "YES";
			}
			set {
				string f = value ? "YES" : "NO";
				elist.Add(new Element(VrDictionary.Tags.MultipleCopiesFlag, VR.CS, f));
			}
		}

		public ReferencedRequestSequenceIOD ReferencedRequestSequence {
			get {
				return new ReferencedRequestSequenceIOD(GetOrCreate(VrDictionary.Tags.ReferencedRequestSequence, VR.SQ));
			}
		}

		public ReferencedInstanceIOD ReferencedStudySequence {
			get {
				return GetReferencedSequence(VrDictionary.Tags.ReferencedStudySequence);
			}
		}

		public ReferencedInstanceIOD ReferencedVisitSequence {
			get {
				return GetReferencedSequence(VrDictionary.Tags.ReferencedVisitSequence);
			}
		}

		public ReferencedInstanceIOD ReferencedPatientAliasSequence {
			get {
				return GetReferencedSequence(VrDictionary.Tags.ReferencedPatientAliasSequence);
			}
		}

		// ------------------------------------------------------------------

		public PersonName PatientName {
			get {
				return GetPersonName(VrDictionary.Tags.PatientsName);
			}
			set {
				// The cast to object makes this a reference null check that bypasses any ==
				// operator PersonName may define.
				if((object)value == null)
					throw new ArgumentNullException("value");

				// Only FullName is stored, as a single PN string.
				SetString(VrDictionary.Tags.PatientsName, VR.PN, value.FullName);
			}
		}

		public string PatientID {
			get {
				return GetString(VrDictionary.Tags.PatientId);
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientId, VR.LO, value);
			}
		}

		public string IssuerOfPatientID {
			get {
				return GetString(VrDictionary.Tags.IssuerOfPatientId);
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.IssuerOfPatientId, VR.LO, value);
			}
		}

		public DateTime PatientBirthDate {
			get {
				return GetDate(VrDictionary.Tags.PatientsBirthDate);
			}
			set {
				SetDate(VrDictionary.Tags.PatientsBirthDate, value);
			}
		}

		public DateTime PatientBirthDateTime {
			get {
				return GetCombinedDateTime(VrDictionary.Tags.PatientsBirthDate, VrDictionary.Tags.PatientsBirthTime);
			}
			set {
				SetDate(VrDictionary.Tags.PatientsBirthDate, value);
				// As with StudyDateTime, one value updates both the birth date tag and the birth
				// time tag.
				SetTime(VrDictionary.Tags.PatientsBirthTime, value);
			}
		}

		public string PatientSex {
			get {
				// Reads are normalised, so a stored " m " comes back as "M"; the setter stores the
				// value exactly as given.
				return GetString(VrDictionary.Tags.PatientsSex).Trim().ToUpper();
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientsSex, VR.CS, value);
			}
		}

		public ReferencedInstanceIOD ReferencedPatientSequence {
			get {
				// Unlike the other referenced sequences, this one uses the base helper
				// GetReferencedInstanceIOD rather than the local GetReferencedSequence.
				return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedPatientSequence);
			}
		}

		public DateTime PatientBirthTime {
			get {
				return GetTime(VrDictionary.Tags.PatientsBirthTime);
			}
			set {
				SetTime(VrDictionary.Tags.PatientsBirthTime, value);
			}
		}

		public StringList OtherPatientIDs {
			get {
				// The list wraps an LO element created on demand, so adding IDs through the
				// returned StringList writes into this item.
				return new StringList(GetOrCreate(VrDictionary.Tags.OtherPatientIds, VR.LO));
			}
		}

		public PersonNameList OtherPatientNames {
			get {
				// Multiple names come back as a PersonNameList from the base helper instead of a
				// StringList over a created element.
				return GetPersonNameList(VrDictionary.Tags.OtherPatientNames);
			}
		}

		public string EthnicGroup {
			get {
				return GetString(VrDictionary.Tags.EthnicGroup);
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.EthnicGroup, VR.SH, value);
			}
		}

		public string PatientComments {
			get {
				return GetString(VrDictionary.Tags.PatientComments);
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientComments, VR.LT, value);
			}
		}

		public string PatientSpeciesDescription {
			get {
				return GetString(VrDictionary.Tags.PatientsSpeciesDescription);
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientsSpeciesDescription, VR.LO, value);
			}
		}

		public CodeSequenceMacroIOD PatientSpeciesCodeSequence {
			get {
				return GetCodeSequence(VrDictionary.Tags.PatientsSpeciesCodeSequence);
			}
		}

		public string PatientBreedDescription {
			get {
				return GetString(VrDictionary.Tags.PatientBreedDescription);
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientBreedDescription, VR.LO, value);
			}
		}

		public CodeSequenceMacroIOD PatientBreedCodeSequence {
			get {
				return GetCodeSequence(VrDictionary.Tags.PatientBreedCodeSequence);
			}
		}

		public ReferencedInstanceIOD BreedRegistrationSequence {
			get {
				return GetReferencedSequence(VrDictionary.Tags.BreedRegistrationSequence);
			}
		}

		public PersonName ResponsiblePerson {
			get {
				return GetPersonName(VrDictionary.Tags.ResponsiblePerson);
			}
			set {
				if((object)value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ResponsiblePerson, VR.PN, value.FullName);
			}
		}

		public string ResponsiblePersonRole {
			get {
				return GetString(VrDictionary.Tags.ResponsiblePersonRole);
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ResponsiblePersonRole, VR.CS, value);
			}
		}

		public string ResponsibleOrganization {
			get {
				return GetString(VrDictionary.Tags.ResponsibleOrganization);
			}
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ResponsibleOrganization, VR.LO, value);
			}
		}

		public bool PatientIdentityRemoved {
			get {
				return GetString(VrDictionary.Tags.PatientIdentityRemoved).Trim().ToUpper() == "YES";
			}
			set {
				string f = value ? "YES" : "NO";
				elist.Add(new Element(VrDictionary.Tags.PatientIdentityRemoved, VR.CS, f));
			}
		}

		public StringList DeIdentificationMethod {
			get {
				// Like OtherPatientIDs, this multi-valued LO attribute is exposed as a StringList
				// over an element created if missing.
				return new StringList(GetOrCreate(VrDictionary.Tags.DeIdentificationMethod, VR.LO));
			}
		}

		public CodeSequenceMacroIOD DeIdentificationMethodCodeSequence {
			get {
				return GetCodeSequence(VrDictionary.Tags.DeIdentificationMethodCodeSequence);
			}
		}

		public PertinentDocumentsSequenceIOD PertinentDocumentsSequence {
			get {
				return new PertinentDocumentsSequenceIOD(GetOrCreate(VrDictionary.Tags.PertinentDocumentsSequence, VR.SQ));
			}
		}

		// ------------------------------------------------------------------

		/// <summary>
		/// Returns the element for the tag, adding an empty one first if it is missing.
		/// </summary>
		private Element GetOrCreate(VrDictionary.Tags tag, VR vr) {
			// The tag is added only when absent, so an element that already exists is returned as
			// is, whatever its VR; the vr argument matters only on creation.
			if(!elist.Exists(tag)) {
				elist.Add(new Element(tag, vr));
			}
			// Returning the element from the list, rather than the new Element just built, keeps
			// one path for both cases and ensures callers always hold the stored instance.
			return elist.Get(tag);
		}

		private CodeSequenceMacroIOD GetCodeSequence(VrDictionary.Tags tag) {
			// Code sequences are always created with VR SQ; the macro wrapper then reads and
			// writes items inside that element.
			return new CodeSequenceMacroIOD(GetOrCreate(tag, VR.SQ));
		}

		private ReferencedInstanceIOD GetReferencedSequence(VrDictionary.Tags tag) {
			// Same creation rule as GetCodeSequence, with the element wrapped as a
			// ReferencedInstanceIOD for the referenced-instance sequences that use this helper.
			return new ReferencedInstanceIOD(GetOrCreate(tag, VR.SQ));
		}

	}
}
