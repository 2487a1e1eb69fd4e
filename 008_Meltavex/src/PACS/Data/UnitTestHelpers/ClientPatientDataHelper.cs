using System.Collections.Generic;
using Meltavex.Interfaces;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.PACS.Services;

namespace Meltavex.PACS.Data.UnitTestHelpers
{
	/// <summary>
	/// ClientPatientDataSource unit testing helper class
	/// </summary>
	public class ClientPatientDataHelper
	{
		/// <summary>
		/// Transforms the given patient studies into browser study models.
		/// </summary>
		public delegate IEnumerable<BrowserStudyModel> StudyTransformer(IEnumerable<PatientStudyInfo> studyList, string dataSourceName);

		/// <summary>
		/// All reads go through this one source, and its SourceName is passed to each transformer
		/// call.
		/// </summary>
		private readonly DataSource _dataSource;

		/// <summary>
		/// Instantiates ClientPatientDataHelper with the given DataSource
		/// </summary>
		/// <param name="dataSource">DataSource this instance will work with</param>
		public ClientPatientDataHelper(DataSource dataSource)
		{
			_dataSource = dataSource;
		}

		/// <summary>
		/// Reads the patient studies for the patient.
		/// </summary>
		/// <param name="patientID">The patient ID.</param>
		/// <param name="studyTransformer">The study transformer.</param>
		/// <returns>Models of all patient studies that were read.</returns>
		public virtual IEnumerable<BrowserStudyModel> ReadPatientStudiesForPatient(PatientIdentifier patientID, StudyTransformer studyTransformer)
		{
			// The transformer gets the study list exactly as the source returned it; any filtering
			// or ordering happens inside the transformer.
			var studyList = _dataSource.PatientData.ReadPatientStudiesForPatient(patientID);
			return studyTransformer(studyList, _dataSource.SourceName);

		}

		/// <summary>
		/// Reads the extended patient studies for the patient.
		/// </summary>
		/// <param name="patientID">The patient ID.</param>
		/// <param name="studyTransformer">The study transformer.</param>
		/// <param name="resultsStillPending">The results still pending.</param>
		/// <returns>Models of all patient studies that were read.</returns>
		public virtual IEnumerable<BrowserStudyModel> ReadExtendedPatientStudiesForPatient(PartialQueryParams<PatientIdentifier> patientID, StudyTransformer studyTransformer, out bool resultsStillPending)
		{
			// The query ID is written back onto the caller's params so a later call with the same
			// object continues the same partial query.
			var studyList = _dataSource.PatientData.ReadExtendedPatientStudiesForPatient(patientID);
			patientID.QueryID = studyList.QueryID;
			// When true, the returned models are only part of the results and the caller should
			// query again with the updated patientID.
			resultsStillPending = studyList.ResultsStillPending;
			return studyTransformer(studyList.Data, _dataSource.SourceName);
		}

		/// <summary>
		/// Reads the dicom details for the studies.
		/// </summary>
		/// <param name="studyUIDs">The study UIDs.</param>
		/// <returns>List&lt;StudyDicomDetails&gt;.</returns>
		public virtual List<StudyDicomDetails> ReadDicomDetailsForStudies(IEnumerable<string> studyUIDs)
		{
			// A virtual pass-through so tests can override it without a live data source.
			return _dataSource.PatientData.ReadDicomDetailsForStudies(studyUIDs);
		}
	}
}
