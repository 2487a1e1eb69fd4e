/*
 * Collects the reasons a study was not set to reviewed during one close or review attempt, and
 * logs them once at the end as a single message to the study's datasource log. Callers append
 * lines to the builder and may raise ReportAsError. Reporting does nothing when no reason was
 * added.
 */
using System;
using System.Text;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.Controllers.HelperClasses
{
	public class StatusChangeDiagnostics
	{
		/// <summary>
		/// When a caller sets this, the report goes to the error log instead of the verbose log; it
		/// stays false for expected skips, such as the study being already reviewed.
		/// </summary>
		public bool ReportAsError;

		/// <summary>
		/// Logs the collected reasons why the study was not set to reviewed, if there are any.
		/// </summary>
		public void ReportStatusChangeResults(StudyDocumentViewModel studyDocument)
		{
			string reasons = ReasonsForNotSettingToReviewed.ToString();
			// Trimming removes the trailing "\r\n" of the last reason, so the emptiness check
			// below sees only real text.
			reasons = reasons.Trim();
			if (String.IsNullOrWhiteSpace(reasons))
			{
				return;
			}

			reasons = String.Format("Study for {0} {1} not set to reviewed for the following reason(s)",
				studyDocument.Model.DocumentData.Patient.FirstName,
				studyDocument.Model.DocumentData.Patient.LastName) + reasons;
			StudyContext loggingContext = StudyStatusController.CreateLoggingContext(studyDocument);

			if (ReportAsError)
			{
				studyDocument.Model.DocumentData.Datasource.Logging.Error("Unable to mark study reviewed.", reasons, loggingContext);
			}
			else
			{
				studyDocument.Model.DocumentData.Datasource.Logging.Verbose("Unable to mark study reviewed.", reasons, loggingContext);
			}
		}

		public StringBuilder ReasonsForNotSettingToReviewed = new StringBuilder();
	}
}
