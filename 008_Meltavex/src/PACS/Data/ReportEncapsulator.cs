using System;
using System.Xml.Linq;
using Meltavex.PACS.Services;
using Meltavex.Security;

namespace Meltavex.PACS.Data
{
	/// <summary>
	/// Encapsulates the report and includes any study information for the study that needs to be displayed.
	/// </summary>
	public class ReportEncapsulator
	{
		/// <summary>
		/// Encapsulates the report.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="patientStudyInfo">The patient study info.</param>
		/// <param name="report">The report.</param>
		/// <param name="reportType">Type of the report.</param>
		/// <returns>System.String.</returns>
		/// <exception cref="System.NotSupportedException">PDF reports cannot be encapsulated from a text string.  Use the encapsulate that takes a byte array.</exception>
		public String EncapsulateReport(DataSource source, PatientStudyInfo patientStudyInfo, string report, ReportType reportType)
		{
			// The string overload embeds the report as plain element text, so XML escaping is left
			// to LINQ to XML; PDF has no text form and is rejected outright.
			string strReportType = null;
			switch (reportType)
			{
				case ReportType.TEXT:
					strReportType = "textReports";
					break;
				case ReportType.HTML:
					strReportType = "htmlReports";
					break;
				case ReportType.PDF:
					throw new NotSupportedException("PDF reports cannot be encapsulated from a text string.  Use the encapsulate that takes a byte array.");
			}
			// If reportType is outside the three cases, strReportType stays null and the XElement
			// constructor throws on the null name.
			var xReports = new XElement(strReportType,
				new XElement("report", report));
			return EncapsulateReports(source, patientStudyInfo, xReports);
		}

		/// <summary>
		/// Encapsulates the report.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="patientStudyInfo">The patient study info.</param>
		/// <param name="report">The report.</param>
		/// <param name="reportType">Type of the report.</param>
		/// <returns>System.String.</returns>
		public String EncapsulateReport(DataSource source, PatientStudyInfo patientStudyInfo, Byte[] report, ReportType reportType)
		{
			// Every type here, text and HTML included, is sent as Base64 inside CDATA, so the
			// receiver must decode by the element name rather than assume readable text.
			string strReportType = null;
			switch (reportType)
			{
				case ReportType.TEXT:
					strReportType = "textReports";
					break;
				case ReportType.HTML:
					strReportType = "htmlReports";
					break;
				case ReportType.PDF:
					strReportType = "pdfReports";
					break;
			}
			// Base64 output has no ']]>' sequence, so wrapping it in CDATA never breaks the
			// section.
			var xReports = new XElement(strReportType,
				new XElement("report", new XCData(Convert.ToBase64String(report))));

			return EncapsulateReports(source, patientStudyInfo, xReports);
		}

		/// <summary>
		/// Finish building the Xml and return it.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="patientStudyInfo">The patient study info.</param>
		/// <param name="xReports">The reports element.</param>
		/// <returns>System.String.</returns>
		private String EncapsulateReports(DataSource source, PatientStudyInfo patientStudyInfo, XElement xReports)
		{
			var oDoc = new XDocument();
			// The ticket is taken from the source's auth token before any XML is built, so a
			// failure to get it stops the whole encapsulation.
			var appTicket = AuthenticationHelper.GetAuthenticationTicket(source.AuthToken).ToString();

			// The report text or Base64 is duplicated inside the XML string, so a 3 MB PDF becomes
			// about 4 MB of text plus the header.
			oDoc.Add(new XElement("XmlReport",
				new XElement("Header",
					new XAttribute("patientID", patientStudyInfo.PatientID),
					new XAttribute("lastname", patientStudyInfo.LastName),
					new XAttribute("firstname", patientStudyInfo.FirstName),
					new XAttribute("patientDOB", patientStudyInfo.BirthTime),
					new XAttribute("studyID", patientStudyInfo.StudyUID),
					new XAttribute("studyDateTime", patientStudyInfo.StudyDate),
					new XAttribute("modality", patientStudyInfo.Modality)
					),
				new XElement("reports", xReports),
				new XElement("RemoteSystem",
					new XAttribute("Address", source.IPAddress),
					new XAttribute("Port", source.Port),
					new XAttribute("UserID", source.UserID),
					new XAttribute("Ticket", appTicket)),
					new XElement("StudyInfo",
						new XAttribute("Accession", patientStudyInfo.Accession),
						new XAttribute("PatientGroup", patientStudyInfo.PatientGroup),
						new XAttribute("FacilityName", patientStudyInfo.FacilityName))
				)); // End of XmlReport , now end the document.

			// ToString writes the XML without the declaration line, so receivers must not rely on
			// an encoding header.
			return oDoc.ToString();
		}
	}
}
