using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.Integration.Shared;

namespace Meltavex.Integration.RIS
{
	/// <summary>
	/// Inherits the physician data operations, so any RIS implementation must also implement
	/// IPhysicianData.
	/// </summary>
	[ServiceContract]
	public interface IIntegration : IPhysicianData
	{
		/// <summary>
		/// Queries the RIS and returns a list of patients based on the criteria defined in the filter object.
		/// </summary>
		/// <param name="filter">Information that indicates the criteria by which to perform the patient query.</param>
		/// <returns>Patients that matched the search criteria.</returns>
		[OperationContract]
		List<Patient> FindPatients(PatientFilter filter);
		
		/// <summary>
		/// Searches the RIS for matching procedures.
		/// </summary>
		/// <param name="filter"></param>
		/// <returns>List of procedures that match the filter</returns>
		[OperationContract]
		List<Procedure> FindProcedures(ProcedureFilter filter);

		/// <summary>
		/// All three results come back as out parameters rather than as one returned object.
		/// </summary>
		[OperationContract]
		void GetProcedureDetails(ProcedureIdentifier procedureID, out Patient patient, out Order order, out Procedure procedure);

		/// <summary>
		/// Creates a report (with specified type and format) in RIS and adds specified report body
		/// </summary>
		/// <param name="procedure"></param>
		/// <param name="report"></param>
		/// <param name="reportBody"></param>
		[OperationContract]
		void CreateReport(ProcedureIdentifier procedure, ReportInfo report, byte[] reportBody);

		/// <summary>
		/// Uploads a transcribed report (as text) in RIS
		/// </summary>
		/// <param name="procedure"></param>
		/// <param name="patient"></param>
		/// <param name="report"></param>
		/// <param name="reportBody"></param>
		[OperationContract]
		void UploadReport(ProcedureIdentifier procedure, Patient patient, ReportInfo report, byte[] reportBody);

		#region Physician methods

		/// <summary>
		/// Returns a list, so no match means an empty list rather than an error.
		/// </summary>
		[OperationContract]
		List<Physician> FindPhysicians(PhysicianFilter filter);

		[OperationContract]
		List<Physician> GetProcedurePhysicians(ProcedureIdentifier procedure);

		#endregion

		/// <summary>
		/// The state setters take only the procedure; the matching state change in the archive goes
		/// through ProcedureStatus.
		/// </summary>
		[OperationContract]
		void SetReportDictated(ProcedureIdentifier procedure);

		[OperationContract]
		void SetScanStarted(ProcedureIdentifier procedure);

		[OperationContract]
		void SetScanComplete(ProcedureIdentifier procedure);

		/// <summary>
		/// Uses the RIS ProcedurePriority, not the PACS StudyPriority; the two share member order
		/// and numeric values.
		/// </summary>
		[OperationContract]
		void SetPriority(ProcedureIdentifier procedure, ProcedurePriority priority);

		/// <summary>
		/// 1. Call external payload to create patient record
		/// 2. Call external payload to create order record
		/// 3: Create virtual/pending study, which is matched in the call of AssociateProcedureWithStudy below
		/// </summary>
		/// <param name="patient"></param>
		/// <param name="order"></param>
		/// <param name="procedure"></param>
		/// <returns></returns>
		[OperationContract]
		ProcedureIdentifier CreateProcedure(Patient patient, Order order, Procedure procedure);

		/// <summary>
		/// Patient generally will need to exist, but must always be provided
		/// </summary>
		/// <param name="existingPatientID"></param>
		/// <param name="newPatient"></param>
		/// <param name="existingProcedureID"></param>
		/// <param name="newProcedure"></param>
		[OperationContract]
		void UpdateProcedure(PatientIdentifier existingPatientID, Patient newPatient, ProcedureIdentifier existingProcedureID, Procedure newProcedure);

		/// <summary>
		/// Matches the pending study that CreateProcedure created to the real study by its UID.
		/// </summary>
		[OperationContract]
		void AssociateProcedureWithStudy(ProcedureIdentifier procedure, string studyUID);

		/// <summary>
		/// Takes only the study UID, so every procedure linked to that study is affected.
		/// </summary>
		[OperationContract]
		void DisassociateStudy(string studyUID);

		/// <summary>
		/// Method that the integrations will be required to implement as a way to test the connection to the RIS database. This function allows the
		/// admin to know that the connection string and username/password are correct, and that the user has the correct access to modify records
		/// </summary>
		[OperationContract]
		void TestConnection();

		/// <summary>
		/// Returns a list of procedures that are similar to the procedure desired.  Similar is defined by the Integration Service.  Typically
		/// the search will look to find procedures that fall within a few days of each other inclusive.  If the site does not have similar procedures,
		/// the method can choose to return no procedures
		/// </summary>
		/// <param name="filter"></param>
		///	<returns></returns>
		[OperationContract]
		List<Procedure> FindSimilarProcedures(ProcedureFilter filter);

		/// <summary>
		/// Summary is returned as a plain string; its format is left to the implementation.
		/// </summary>
		[OperationContract]
		string GetProcedureSummary(ProcedureIdentifier procedureID);

		/// <summary>
		/// Returns the default report content.  This might be a template filled out with merge fields that is the report of prior
		/// </summary>
		/// <param name="procedureID"></param>
		/// <returns></returns>
		[OperationContract]
		string GetDefaultReportContent(ProcedureIdentifier procedureID);

		/// <summary>
		/// Standard reports are chosen by filter, while the diagnostic reports below are chosen per
		/// procedure.
		/// </summary>
		[OperationContract]
		List<StandardDiagnosticReport> GetStandardDiagnosticReports(StandardDiagnosticReportFilter filter);

		[OperationContract]
		List<DiagnosticReport> GetDiagnosticReports(ProcedureIdentifier procedureID);

		/// <summary>
		/// The location hint lets the caller steer which URL comes back; its meaning is up to the
		/// implementation.
		/// </summary>
		[OperationContract]
		string GetDiagnosticReportURL(ProcedureIdentifier procedureID, string locationHint);

		/// <summary>
		/// Returns the exact procedure if found. Null if not found.
		/// </summary>
		/// <param name="procedureID"></param>
		/// <returns></returns>
		[OperationContract]
		Procedure GetExactProcedure(ProcedureIdentifier procedureID);

		/// <summary>
		/// Retrieve the report content for active procedure. This will search for reports
		/// based on the accession number and the MRN
		/// <param name="procedureIdentifiers">Procedure for which to retrieve the diagnostic report</param>
		/// <param name="format">The format of the report to return</param>
		/// </summary>
		[OperationContract]
		byte[] GetDiagnosticReport(ProcedureIdentifier procedureIdentifiers, ReportFormat format, string auditAsUsername);

		/// <summary>
		/// Method that is used to change the patient ID and patient group for
		/// an existing patient
		/// </summary>
		/// <param name="oldPatientID">the old patient ID</param>
		/// <param name="oldPatientGroup">the old patient group</param>
		/// <param name="newPatientID">the new Patient ID</param>
		/// <param name="newPatientGroup">the new patient group</param>
		[OperationContract]
		void ChangePatientIDPatientGroup(string oldPatientID, string oldPatientGroup, string newPatientID, string newPatientGroup);

		/// <summary>
		/// Method that is used to determine if a report is up to date (return true), or
		/// if the report associated with this procedure has changed and should be
		/// retrieved again (return false).
		/// </summary>
		/// <param name="procedureID">the procedure ID</param>
		/// <param name="contentDate">the date.time</param>
		[OperationContract]
		bool VerifyDiagnosticReportVersion(long procedureID, System.DateTime contentDate);
	}
}
