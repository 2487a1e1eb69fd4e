#pragma warning disable 1591

namespace Meltavex.Integration.PACS
{
	/// <summary>
	/// Contract the integration layer calls to push RIS-side changes into the archive. Unlike the
	/// RIS contract it carries no ServiceContract attribute, so it is not exposed as a WCF service
	/// by itself.
	/// </summary>
	public interface IIntegration
	{
		#region Study methods

		/// <summary>
		/// Status values come from ProcedureStatus, whose numeric values are explicit bytes, so
		/// Unknown is the default for an unset field.
		/// </summary>
		void SetStudyProcedureStatus(StudyIdentifier study, ProcedureStatus status);

		/// <summary>
		/// Study priority. Note: In version 5.x and earlier, this took a string;
		/// it now uses an enum. To produce the procedure priorities used before, convert
		/// the desired string query parameter to the PACS priority enum.
		/// </summary>
		/// <param name="study"></param>
		/// <param name="priority"></param>
		void SetStudyPriority(StudyIdentifier study, StudyPriority priority);

		/// <summary>
		/// Signals the availability of a report.
		/// </summary>
		/// <param name="study"></param>
		/// <param name="available">Whether a report is available or not.</param>
		void SetStudyReportAvailability(StudyIdentifier study, bool available);

		/// <summary>
		/// Study data is matched through the identifier; the studyData object carries the values to
		/// write.
		/// </summary>
		void SetStudyValues(StudyIdentifier study, Study studyData);

		/// <summary>
		/// The transition names an action on the study rather than a target state, so the outcome
		/// depends on the study's current state.
		/// </summary>
		void SetStudyStatus(StudyIdentifier study, StudyStatusTransition statusTransition);

		#endregion

		#region Patient methods

		/// <summary>
		/// Patient values are matched through the identifier, in the same pattern as
		/// SetStudyValues.
		/// </summary>
		void SetPatientValues(PatientIdentifier patient, Patient patientData);

		#endregion

		#region Procedure methods

		/// <summary>
		/// Procedure name and code are set per study, so the study identifier selects the
		/// procedure.
		/// </summary>
		void SetProcedureName(StudyIdentifier study, string procedureName);

		void SetProcedureCode(StudyIdentifier study, string procedureCode);

		#endregion

		/// <summary>
		/// The only call here that takes a raw string identifier and reports the outcome as a bool
		/// rather than returning nothing.
		/// </summary>
		bool SetStudyCustomField(string identifier, int index, string value);

		/// <summary>
		/// The first identifier names the patient merged away and the second the one kept.
		/// </summary>
		void MergePatients(PatientIdentifier patient, PatientIdentifier newPatient);

		/// <summary>
		/// Adds or replaces an encapsulated DICOM encapsulated diagnostic report.
		/// </summary>
		/// <param name="report"></param>
		void DicomEncapsulateDiagnosticReport(DicomDiagnosticReport report);

		/// <summary>
		/// Return URL to perform external access.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="auditAs"></param>
		/// <param name="study"></param>
		/// <returns></returns>
		string GetStudyAccessGuidUrl(string guid, string auditAs, StudyIdentifier study);

		#region Generic methods

		/// <summary>
		/// Generic read calls walk the hierarchy from patient to study to series to dataset, each
		/// level returning a list.
		/// </summary>
		System.Collections.Generic.List<Study> ReadStudiesForPatient(PatientIdentifier patient);

		System.Collections.Generic.List<Series> ReadSeriesForStudy(StudyIdentifier study);

		System.Collections.Generic.List<Dataset> ReadDatasetsForSeries(SeriesIdentifier series);

		/// <summary>
		/// Get a PNG image representation of a particular dataset. The dataset will be rendered with the provided options. The data stream returned will be the image in PNG format.
		/// </summary>
		/// <param name="dataset"></param>
		/// <param name="options"></param>
		/// <returns></returns>
		byte[] CreateGraphic(DatasetIdentifier dataset, DatasetGraphicOptions options);

		#endregion
	}
}
#pragma warning restore 1591
