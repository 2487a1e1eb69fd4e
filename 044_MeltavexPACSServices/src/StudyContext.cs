using System;

namespace Meltavex.PACS.Services
{
	/// <summary>
	/// Provides a read-only, type-based collection of identifiers that identify a study
	/// in a server. This class specializes the parent <see cref="PatientContext"/>
	/// to provide for exture identifying information that is common to a study in NovaWorks
	/// </summary>
	/// <remarks>
	/// This class is based on the server interface and may not provide a setter and getter
	/// for every possible context that a specialized class may provide. One example is that
	/// this class does not provide for the study ID from a PACS server.
	///	</remarks>
	public partial class StudyContext : PatientContext
	{
		/// <summary>Gets or sets unique ID of a StudyTable.DICOMStudyUID in a computer.</summary>
		/// <remarks>This is considered a study identifier in DICOM</remarks>
		public string StudyUID
		{
			// Null or empty values are ignored, so assigning one never clears a StudyUID already
			// stored in the context.
			set { if (!string.IsNullOrEmpty(value)) this["StudyUID"] = value; }
		}

		/// <summary>Gets or sets unique ID of a study in a RIS/HIS system</summary>
		public string Accession
		{
			// An empty accession leaves any earlier value in place rather than removing it.
			set { if (!string.IsNullOrEmpty(value)) this["Accession"] = value; }
		}

		/// <summary>Gets or sets the date of the exam for this procedure.</summary>
		public DateTime? StudyDate
		{
			// Only the date part is kept, formatted with the current culture's short date pattern,
			// so the stored text differs between machines with different regional settings.
			set { if (value != null) this["StudyDate"] = value.Value.ToShortDateString(); }
		}

		/// <summary>Gets or sets the modality value found in the received study.</summary>
		public string Modality
		{
			// Null or empty modality values are skipped and do not overwrite an existing entry.
			set { if (!string.IsNullOrEmpty(value)) this["Modality"] = value; }
		}

	}
}
