/*
 * Queues dictated reports for upload and runs one process-wide directory scanner that passes job
 * files to a DictationUploader. UploadReport writes the report body and then an XML-serialized
 * DictationUploadJob beside it in the shared upload directory. The scanner is static: the first
 * constructed manager creates and starts it, and later instances reuse it. Scanner errors and
 * status messages go to the default log.
 */
using System;
using System.IO;
using Meltavex.Utilities;
using Meltavex.Common;
using System.Xml.Serialization;

using Meltavex.Instrumentation;
using Meltavex.Common.Configuration;
using Meltavex.Integration.RIS;
using Meltavex.Console.Data;
using Meltavex.Multimedia.DictationLauncher;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
	/// <summary>
	/// Creates and manages DictationUploadJobs.
	/// </summary>
	public class DictationUploadManager
	{
		private static DirScan dirScan = null;
		private static readonly ApplicationSettings settings = new ApplicationSettings();
		/// <summary>
		/// Directory where dictations are stored awaiting upload.
		/// </summary>
		public static string UploadDirectory = Path.Combine(Path.Combine(Settings.AllUsersFolder, ApplicationSettings.ApplicationName),"Upload");

		/// <summary>
		/// Constructs DictationUploadManager.
		/// </summary>
		public DictationUploadManager()
		{
			// Only the first instance builds the scanner. The filter matches job files only, not
			// report bodies.
			if (dirScan == null)
			{
				dirScan = new DirScan(UploadDirectory, "*." + DictationUploader.ExpectedFileExtension, new DictationUploader(), true, true);
				dirScan.ErrorOccurred += new EventHandler<DirScan.ErrorArgs>(OnDirScanErrorOccurred);
				dirScan.StatusUpdate += new EventHandler<DirScan.StatusUpdateArgs>(OnStatusUpdate);
				dirScan.ConcurrencyLevel = 1;
				dirScan.Start();
			}
		}

		static private void OnStatusUpdate(object sender, DirScan.StatusUpdateArgs e)
		{
			Logging.Default.Verbose(e.Message);
		}

		static private void OnDirScanErrorOccurred(object sender, DirScan.ErrorArgs e)
		{
			Logging.Default.Error(e.Message, e.Exception);
		}

		/// <summary>
		/// Gets count of DictationUploadJobs waiting to be processed.
		/// </summary>
		public int DictationsToUpload
		{
			get
			{
				if (dirScan != null)
				{
					// The constructor always creates the scanner, so this counts the job files it
					// has pending.
					return dirScan.GetAllFilesCount();
				}
				return 0;
			}
		}

		/// <summary>
		/// Uploads report to LTR.
		/// </summary>
		/// <param name="connectionInfo">Database connection information.</param>
		/// <param name="procedureIdentifier">ProcedureIdentifier.</param>
		/// <param name="patient">Patient.</param>
		/// <param name="reportInfo">Report meta data.</param>
		/// <param name="reportBody">Body of the report.</param>
		static public void UploadReport(ConnectionInfo connectionInfo, ProcedureIdentifier procedureIdentifier, Patient patient,ReportInfo reportInfo, byte[] reportBody)
		{
			try
			{
				string targetDir = UploadDirectory;
				Directory.CreateDirectory(targetDir);

				int count = 0;
				string writePath;
				// Picks the first unused version number. For example, group "G", ID "123", a null
				// accession and format "rtf" give "G-123 Acc=NONE Ver=001.rtf", then Ver=002 if
				// that name exists. After 64 tries the loop stops even if the name is taken, and
				// the write overwrites it.
				do
				{
					count++;
					writePath = Path.Combine(targetDir, string.Format("{0}-{1} Acc={2} Ver={3,3:D3}.{4}", 
						procedureIdentifier.PatientGroup ?? string.Empty, 
						procedureIdentifier.PatientID ?? string.Empty, 
						procedureIdentifier.Accession ?? "NONE",
						count, 
						reportInfo.Format));
				} while (File.Exists(writePath) && count < 64);

				// The body is written before its job file, so a matching job file appears only
				// once the body exists.
				File.WriteAllBytes(writePath,reportBody);

				using(FileStream fs = new FileStream(string.Format("{0}.{1}",writePath,DictationUploader.ExpectedFileExtension),FileMode.Create,FileAccess.Write,FileShare.None))
				{
					XmlSerializer ser = new XmlSerializer(typeof(DictationUploadJob));
					ser.Serialize(fs, new DictationUploadJob(writePath,connectionInfo, procedureIdentifier, patient, reportInfo));
				}
			}
			catch(Exception ex)
			{
				// Any failure is wrapped with the localized message, and the original exception is
				// kept as the inner exception.
				throw new ApplicationException(Strings.UnableToSaveToUpload,ex);
			}
		}
	}
}
