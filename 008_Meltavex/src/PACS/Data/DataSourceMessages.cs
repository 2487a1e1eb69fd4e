using System;

namespace Meltavex.PACS.Data
{
	/// <summary>
	/// Delegate for asynchronous errors
	/// </summary>
	public delegate void AsynchronousErrorHandler(String message, Exception ex);

	/// <summary>
	/// Despite the Flags attribute, values are sequential indexes, not bits: LastName | FirstName
	/// equals BirthTime (1 | 2 = 3), and PatientID is 0, so fields must not be combined with
	/// bitwise OR.
	/// </summary>
	[Flags]
	public enum StudyFields : uint
	{
		/// <summary>
		/// Patient's dicom ID
		/// </summary>
		PatientID = 0x00000000,
		/// <summary>
		/// Patient's last name
		/// </summary>
		LastName = 0x00000001,
		/// <summary>
		/// Patient's first name
		/// </summary>
		FirstName = 0x00000002,
		/// <summary>
		/// Patient's birth date
		/// </summary>
		BirthTime = 0x00000003,
		/// <summary>
		/// Patient's sex
		/// </summary>
		Gender = 0x00000004,
		/// <summary>
		/// Study ID
		/// </summary>
		StudyID = 0x00000005,
		/// <summary>
		/// Study UID
		/// </summary>
		StudyUID = 0x00000006,
		/// <summary>
		/// Study's accession
		/// </summary>
		Accession = 0x00000007,
		/// <summary>
		/// Patient's group code in the facility's hospital information system (HIS)
		/// </summary>
		PatientGroup = 0x00000008,
		/// <summary>
		/// Institution and FacilityName are distinct fields with separate indexes.
		/// </summary>
		Institution = 0x00000009,
		/// <summary>
		/// Study date
		/// </summary>
		StudyDate = 0x0000000a,
		/// <summary>
		/// Modality (Nova won't recognize a modality not included in <see cref="ModalityTypes"/>)
		/// </summary>
		Modality = 0x0000000b,
		/// <summary>
		/// Anatomical Area
		/// </summary>
		AnatomicalArea = 0x0000000c,
		/// <summary>
		/// Identifier for the Study's Radiologist
		/// </summary>
		RadiologistID = 0x0000000d,
		/// <summary>
		/// Identifier for the Study's Physician
		/// </summary>
		StudiesPhysicianID = 0x0000000e,
		/// <summary>
		/// Do the images in this study contain Key Images
		/// </summary>
		HasKeyImages = 0x0000000f,
		/// <summary>
		/// Is this study a teaching file
		/// </summary>
		IsTeachingFile = 0x00000010,
		/// <summary>
		/// The status of the collaboration on this study
		/// </summary>
		Status = 0x00000011,
		/// <summary>
		/// The user who has the right to interpret this study if in collaboration
		/// </summary>
		CurrentUser = 0x00000012,
		/// <summary>
		/// How many images are part of this study
		/// </summary>
		NumImages = 0x00000013,
		/// <summary>
		/// Radiologist's login username
		/// </summary>
		RadiologistUserName = 0x00000014,
		/// <summary>
		/// Radiologist's first name
		/// </summary>
		RadiologistFirstName = 0x00000015,
		/// <summary>
		/// Radiologist's last name
		/// </summary>
		RadiologistLastName = 0x00000016,
		/// <summary>
		/// Physician's login username
		/// </summary>
		PhysicianUserName = 0x00000017,
		/// <summary>
		/// Physician's first name
		/// </summary>
		PhysicianFirstName = 0x00000018,
		/// <summary>
		/// Physician's last name
		/// </summary>
		PhysicianLastName = 0x00000019,
		/// <summary>
		/// Current user's login username
		/// </summary>
		CurrentUserUserName = 0x0000001a,
		/// <summary>
		/// Current user's first name
		/// </summary>
		CurrentUserFirstName = 0x0000001b,
		/// <summary>
		/// Current user's last name
		/// </summary>
		CurrentUserLastName = 0x0000001c,
		/// <summary>
		/// Custom fields take the three indexes 0x1d to 0x1f, just before HasReport at 0x20.
		/// </summary>
		Custom1 = 0x0000001d,
		Custom2 = 0x0000001e,
		Custom3 = 0x0000001f,
		/// <summary>
		/// Does this study have a corresponding report associated with it
		/// </summary>
		HasReport = 0x00000020,
		/// <summary>
		/// The status of a procedure for this study.
		/// </summary>
		ProcedureStatus = 0x00000021,
		/// <summary>
		/// Priority of the study (Normal/Stat)
		/// </summary>
		Priority = 0x00000022,
		FacilityID = 0x00000023,
		FacilityName = 0x00000024,
		/// <summary>
		/// A list of critical findings found associated with this study.
		/// These findings will be seperated by either a pipe(|) or tilda(~).
		/// A tilda means that an element in the list has been tethered.
		/// </summary>
		CriticalFindings = 0x00000025,
		DuplicateState = 0x00000026,
		CreationDate = 0x00000027,
		/// <summary>
		/// All fields
		/// </summary>
		All = 0xffffffff
	};

	/// <summary>
	/// As with StudyFields, these are sequential indexes, not bit flags; Facility is 0 and All sets
	/// every bit.
	/// </summary>
	[Flags]
	public enum PatientDataFilters : uint
	{
		Facility = 0x00000000,
		PatientID = 0x00000001,
		PatientGroup = 0x00000002,
		PatientLastName = 0x00000003,
		PatientFirstName = 0x00000004,
		PatientBirthDate = 0x00000005,
		PatientGender = 0x00000006,
		StudyID = 0x00000007,
		StudyAccession = 0x00000008,
		StudyPatientGroup = 0x00000009,
		StudyInstitution = 0x0000000a,
		StudyDate = 0x0000000b,
		StudyModality = 0x0000000c,
		StudyAnatomicalArea = 0x0000000d,
		StudyRadiologist = 0x0000000e,
		StudyPhysician = 0x0000000f,
		StudyHasKeyImages = 0x00000010,
		StudyIsTeachingFile = 0x00000011,
		StudyCollaborationStatus = 0x00000012,
		StudyCollaborationCurrentUser = 0x00000013,
		CustomFields = 0x00000014,
		HasReport = 0x00000015,
		HasNotes = 0x00000016,
		/// <summary>
		/// The Status of a procedure for this study (i.e - Unknown, Started, Pending, Read, Completed, Cancelled, Negative, Critical)
		/// </summary>
		ProcedureStatus = 0x00000017,
		/// <summary>
		/// Priority of the study (Normal/Stat)
		/// </summary>
		Priority = 0x00000018,
		DuplicateData = 0x00000019,
		CreationDate = 0x0000001a,
		/// <summary>
		/// All is every bit set, outside the sequential range, so it is never confused with a
		/// single filter.
		/// </summary>
		All = 0xffffffff
	};

	public enum DataSourceStatus
	{
		Unknown,
		OK,
		Unavailable,
		NotAuthenticated,
		Disabled,
		/// <summary>
		/// The source's content has been flushed; an image request does not read from it.
		/// </summary>
		Flushed,
		Connecting,
		AssignedDup,
		Error,
		NotSupported
	}

	public enum ReportType
	{
		/// <summary>
		/// The ordinal order here does not matter to ReportEncapsulator, which switches on names.
		/// </summary>
		PDF,
		HTML,
		TEXT
	}
}
