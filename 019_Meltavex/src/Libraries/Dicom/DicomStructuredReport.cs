/*
 * Wraps a DICOM dataset and exposes its patient, study, series, report-status and request
 * attributes as string properties. Each getter and setter goes straight to GetString or SetString
 * on the inherited dataset with one tag, so the properties keep no state of their own. Reading a
 * property back returns whatever the dataset holds. A few properties first fetch a named sequence
 * with GetSequence and then read or write a tag inside it. This lets the same tag appear both at
 * the top level and within a sequence without the two values colliding.
 */
using System.Text;

using Meltavex.Common.DicomData;

namespace Meltavex.Libraries.Dicom
{
	/// <summary>
	/// Adds no fields to DicomDataset; all data lives in the ElementList handed to the base
	/// constructor.
	/// </summary>
	public class DicomStructuredReport : DicomDataset
	{
		/// <summary>
		/// Starts from a new, empty ElementList, so every attribute is absent until a setter or a
		/// caller fills it.
		/// </summary>
		public DicomStructuredReport() : 
			base(new ElementList())
		{
		}

		/// <summary>
		/// Wraps an ElementList the caller supplies; the properties read and write it through the
		/// base class.
		/// </summary>
		public DicomStructuredReport(ElementList el) : 
			base(el)
		{
		}

		/// <summary>
		/// Values are kept and returned as raw strings with no parsing or formatting, so names,
		/// dates and times come back in whatever form the dataset stores them.
		/// </summary>
		public string PatientName
		{
			get
			{
				return GetString(Tag.PATIENT_NAME);
			}
			set
			{
				SetString(Tag.PATIENT_NAME, value);
			}
		}
		public string PatientID
		{
			get
			{
				return GetString(Tag.PATIENT_ID);
			}
			set
			{
				SetString(Tag.PATIENT_ID, value);
			}
		}
		public string PatientBirthDate
		{
			get
			{
				return GetString(Tag.PATIENT_BIRTH_DATE);
			}
			set
			{
				SetString(Tag.PATIENT_BIRTH_DATE, value);
			}
		}
		public string PatientGender
		{
			get
			{
				return GetString(Tag.PATIENT_GENDER);
			}
			set
			{
				SetString(Tag.PATIENT_GENDER, value);
			}
		}
		public string StudyInstanceUID
		{
			get
			{
				return GetString(Tag.STUDY_INSTANCE_UID);
			}
			set
			{
				SetString(Tag.STUDY_INSTANCE_UID, value);
			}
		}
		public string StudyDate
		{
			get
			{
				return GetString(Tag.STUDY_DATE);
			}
			set
			{
				SetString(Tag.STUDY_DATE, value);
			}
		}
		public string StudyTime
		{
			get
			{
				return GetString(Tag.STUDY_TIME);
			}
			set
			{
				SetString(Tag.STUDY_TIME, value);
			}
		}
		public string ReferringPhysicianName
		{
			get
			{
				return GetString(Tag.REFERRING_PHYSICIAN);
			}
			set
			{
				SetString(Tag.REFERRING_PHYSICIAN, value);
			}
		}
		public string StudyID
		{
			get
			{
				return GetString(Tag.STUDY_ID);
			}
			set
			{
				SetString(Tag.STUDY_ID, value);
			}
		}
		/// <summary>
		/// This is the top-level accession number. ReferencedRequestAccessionNumber uses the same
		/// tag inside the referenced request sequence, so the two hold separate values.
		/// </summary>
		public string AccessionNumber
		{
			get
			{
				return GetString(Tag.ACCESSION_NUMBER);
			}
			set
			{
				SetString(Tag.ACCESSION_NUMBER, value);
			}
		}
		public string StudyDescription
		{
			get
			{
				return GetString(Tag.STUDY_DESCRIPTION);
			}
			set
			{
				SetString(Tag.STUDY_DESCRIPTION, value);
			}
		}
		public string PhysicianReadingStudy
		{
			get
			{
				return GetString(Tag.PHYSICIAN_READING_STUDY);
			}
			set
			{
				SetString(Tag.PHYSICIAN_READING_STUDY, value);
			}
		}
		public string Modality
		{
			get
			{
				return GetString(Tag.MODALITY);
			}
			set
			{
				SetString(Tag.MODALITY, value);
			}
		}
		public string SeriesInstanceUID
		{
			get
			{
				return GetString(Tag.SERIES_INSTANCE_UID);
			}
			set
			{
				SetString(Tag.SERIES_INSTANCE_UID, value);
			}
		}
		public string SeriesNumber
		{
			get
			{
				return GetString(Tag.SERIES_NUMBER);
			}
			set
			{
				SetString(Tag.SERIES_NUMBER, value);
			}
		}
		/// <summary>
		/// Reads and writes inside the referenced performed procedure step sequence rather than at
		/// the top level. This property and ReferencedSOPInstanceUID both go through GetSequence
		/// with that same sequence tag.
		/// </summary>
		public string ReferencedSOPClassUID
		{
			get
			{
				return GetSequence(Tag.REFERENCED_PERFORMED_PROCEDURE_STEP_SEQUENCE).GetString(Tag.REFERENCED_SOP_CLASS_UID);
			}
			set
			{
				GetSequence(Tag.REFERENCED_PERFORMED_PROCEDURE_STEP_SEQUENCE).SetString(Tag.REFERENCED_SOP_CLASS_UID, value);
			}
		}
		public string ReferencedSOPInstanceUID
		{
			get
			{
				return GetSequence(Tag.REFERENCED_PERFORMED_PROCEDURE_STEP_SEQUENCE).GetString(Tag.REFERENCED_SOP_INSTANCE_UID);
			}
			set
			{
				GetSequence(Tag.REFERENCED_PERFORMED_PROCEDURE_STEP_SEQUENCE).SetString(Tag.REFERENCED_SOP_INSTANCE_UID, value);
			}
		}
		public string Manufacturer
		{
			get
			{
				return GetString(Tag.MANUFACTURER);
			}
			set
			{
				SetString(Tag.MANUFACTURER, value);
			}
		}
		public string InstitutionName
		{
			get
			{
				return GetString(Tag.INSTITUTION_NAME);
			}
			set
			{
				SetString(Tag.INSTITUTION_NAME, value);
			}
		}
		public string InstanceNumber
		{
			get
			{
				return GetString(Tag.INSTANCE_NUMBER);
			}
			set
			{
				SetString(Tag.INSTANCE_NUMBER, value);
			}
		}
		/// <summary>
		/// CompletionFlag and VerificationFlag are plain string attributes; the setters do not
		/// check the value against any fixed set of terms.
		/// </summary>
		public string CompletionFlag
		{
			get
			{
				return GetString(Tag.COMPLETION_FLAG);
			}
			set
			{
				SetString(Tag.COMPLETION_FLAG, value);
			}
		}
		public string VerificationFlag
		{
			get
			{
				return GetString(Tag.VERIFICATION_FLAG);
			}
			set
			{
				SetString(Tag.VERIFICATION_FLAG, value);
			}
		}
		public string ContentDate
		{
			get
			{
				return GetString(Tag.CONTENT_DATE);
			}
			set
			{
				SetString(Tag.CONTENT_DATE, value);
			}
		}
		public string ContentTime
		{
			get
			{
				return GetString(Tag.CONTENT_TIME);
			}
			set
			{
				SetString(Tag.CONTENT_TIME, value);
			}
		}
		/// <summary>
		/// The verifying observer properties (name, organization and datetime) all reach into the
		/// same verifying observer sequence tag, so together they describe the entry that
		/// GetSequence returns.
		/// </summary>
		public string VerifyingObserverName
		{
			get
			{
				return GetSequence(Tag.VERIFYING_OBSERVER_SEQUENCE).GetString(Tag.VERIFYING_OBSERVER_NAME);
			}
			set
			{
				GetSequence(Tag.VERIFYING_OBSERVER_SEQUENCE).SetString(Tag.VERIFYING_OBSERVER_NAME, value);
			}
		}
		public string VerifyingOrganization
		{
			get
			{
				return GetSequence(Tag.VERIFYING_OBSERVER_SEQUENCE).GetString(Tag.VERIFYING_ORGANIZATION);
			}
			set
			{
				GetSequence(Tag.VERIFYING_OBSERVER_SEQUENCE).SetString(Tag.VERIFYING_ORGANIZATION, value);
			}
		}
		/// <summary>
		/// Stored as a single string; unlike ContentDate and ContentTime, the date and time are not
		/// split across two tags.
		/// </summary>
		public string VerificationDateTime
		{
			get
			{
				return GetSequence(Tag.VERIFYING_OBSERVER_SEQUENCE).GetString(Tag.VERIFICATION_DATETIME);
			}
			set
			{
				GetSequence(Tag.VERIFYING_OBSERVER_SEQUENCE).SetString(Tag.VERIFICATION_DATETIME, value);
			}
		}
		/// <summary>
		/// All the referenced request properties go through REFERENCED_REQUEST_SEQUENCE. This one
		/// reuses STUDY_INSTANCE_UID inside that sequence, so it is distinct from the top-level
		/// StudyInstanceUID.
		/// </summary>
		public string ReferencedRequestStudyInstanceUID
		{
			get
			{
				return GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).GetString(Tag.STUDY_INSTANCE_UID);
			}
			set
			{
				GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).SetString(Tag.STUDY_INSTANCE_UID, value);
			}
		}
		public string ReferencedRequestAccessionNumber
		{
			get
			{
				return GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).GetString(Tag.ACCESSION_NUMBER);
			}
			set
			{
				GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).SetString(Tag.ACCESSION_NUMBER, value);
			}
		}
		public string ReferencedRequestPlacerOrderNumber
		{
			get
			{
				return GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).GetString(Tag.PLACER_ORDER_NUMBER);
			}
			set
			{
				GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).SetString(Tag.PLACER_ORDER_NUMBER, value);
			}
		}
		public string ReferencedRequestFillerOrderNumber
		{
			get
			{
				return GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).GetString(Tag.FILLER_ORDER_NUMBER);
			}
			set
			{
				GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).SetString(Tag.FILLER_ORDER_NUMBER, value);
			}
		}
		public string ReferencedRequestRequestedProcedureID
		{
			get
			{
				return GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).GetString(Tag.REQUESTED_PROCEDURE_ID);
			}
			set
			{
				GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).SetString(Tag.REQUESTED_PROCEDURE_ID, value);
			}
		}
		public string ReferencedRequestRequestedProcedureDescription
		{
			get
			{
				return GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).GetString(Tag.REQUESTED_PROCEDURE_DESCRIPTION);
			}
			set
			{
				GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).SetString(Tag.REQUESTED_PROCEDURE_DESCRIPTION, value);
			}
		}
		/// <summary>
		/// Last of the request-sequence properties. Like the others, it returns whatever
		/// GetSequence and GetString yield, so any handling of a missing sequence lies in
		/// DicomDataset.
		/// </summary>
		public string ReferencedRequestReasonForRequestedProcedure
		{
			get
			{
				return GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).GetString(Tag.REASON_FOR_THE_REQUESTED_PROCEDURE);
			}
			set
			{
				GetSequence(Tag.REFERENCED_REQUEST_SEQUENCE).SetString(Tag.REASON_FOR_THE_REQUESTED_PROCEDURE, value);
			}
		}

	}
}
