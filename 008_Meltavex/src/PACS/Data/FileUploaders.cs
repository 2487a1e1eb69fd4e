/*
 * Moves queued job files from disk to remote systems. ImageUploader reads an XML-serialized
 * ImageUploadJob, compresses the referenced DICOM file and sends it to the archive's dataset
 * processor over remoting, in one call or in numbered parts. MileNexImageUploader reads a
 * MileNexUploadJob and writes the raw image bytes, prefixed with their length, to a TCP server
 * taken from settings. ReportUploader parses a report job by hand, tries to authenticate and
 * refresh the study details, and then creates a signed report through the integration service.
 * Both image processors delete the job file and the image only after a successful send, so a
 * failed job stays on disk.
 */
#region

using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Common.Remoting;
using Meltavex.Dicom;
using Meltavex.Instrumentation;
using Meltavex.Integration.RIS;
using Meltavex.Libraries.Configuration;
using Meltavex.Libraries.Dicom;
using Meltavex.PACS.Common;
using Meltavex.PACS.Services;
using Meltavex.Security;
using Meltavex.Utilities;

#endregion

namespace Meltavex.PACS.Data

{
    /// <summary>
    ///     File processor for image upload jobs.
    /// </summary>
    public class ImageUploader : IFileProcessor
    {
        /// <summary>
        ///     Gets the file extension that this processor expects.
        /// </summary>
        public static string ExpectedFileExtension
        {
            // Returns the job class's constant, so the job class and this processor share a single
            // definition of the extension.
            get { return ImageUploadJob.JobFileExtension; }
        }

        #region IJobProcessor Members

        /// <summary>
        ///     Uploads the specified file to the configured archive.
        /// </summary>
        /// <param name="jobFile">The job file.</param>
        /// <exception cref="System.IO.FileNotFoundException">Thrown when the job file does not exist.</exception>
        /// <exception cref="System.ApplicationException">Thrown when the upload job cannot be completed.</exception>
        public void Process(string jobFile)
        {
            // This check sits outside the try, so a missing job file reaches the caller as
            // FileNotFoundException rather than being wrapped in ApplicationException.
            if (!File.Exists(jobFile))
            {
                throw new FileNotFoundException(Strings.FileUploaders0001, jobFile);
            }

            try
            {
                // The priority is not set back on exit, so it stays in effect for whatever this
                // thread runs next.
                Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

                ImageUploadJob job = null;
                var ser = new XmlSerializer(typeof (ImageUploadJob));
                // FileShare.None stops other processes from opening the job file while it is read,
                // and the using block closes it before the delete below.
                using (FileStream fs = new FileStream(jobFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    job = (ImageUploadJob) ser.Deserialize(fs);
                }

                // The archive is read before the inner try so that the catch can put its address
                // and port into the log entry and the message.
                var archive = job.Archive;
                try
                {
                    Logging.Default.Verbose(
                        string.Format(
                            Strings.FileUploaders0003,
                            Path.GetFileName(job.ImageFile),
                            archive.IPAddress,
                            archive.Port));

                    // The proxy is bound to the archive named in the job, so each job can target a
                    // different archive.
                    var imageProcessor =
                        RemotingHelper.GetRemoteObject<IDatasetProcessor>(
                            PacsServiceNames.DatasetProcessorService.ToString(),
                            archive.IPAddress,
                            archive.Port);

                    // The DicomFile is disposed before the deletes below run, so the image file is
                    // no longer held open when it is removed.
                    using (var df = new DicomFile(job.ImageFile, RequiredTags.Dataset))
                    {
                        ProcessDicom(df, imageProcessor);
                    }

                    // The job file goes first, so if deleting the image then fails, the job is not
                    // retried. The exception still goes to the catch and is rethrown.
                    File.Delete(jobFile);
                    File.Delete(job.ImageFile);
                }
                catch (Exception ex)
                {
                    // The error is logged through an instrumentation manager built for the target
                    // archive and then rethrown. The outer catch wraps it again, so the caller
                    // sees an ApplicationException that has this one as its inner exception.
                    string message = string.Format(Strings.FileUploaders0006, archive.IPAddress, archive.Port);
                    new Logging(new BasicInstrumentationManager(archive.IPAddress, archive.Port)).Error(message, ex);
                    throw new ApplicationException(message, ex);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error completing image upload job.", ex);
            }
        }

        #endregion

        /// <summary>
        ///     Calls the method to 'JPEG 2000 Lossless' compress the the dataset
        /// </summary>
        /// <param name="df"></param>
        /// <param name="imageProcessor"></param>
        public static void ProcessDicom(DicomFile df, IDatasetProcessor imageProcessor)
        {
            try
            {
                // The dataset is compressed before it is serialized, so the size check below
                // measures the compressed bytes.
                df.Compress(1);

                using (var mem = new MemoryStream())
                {
                    df.SaveTo(mem);
                    // SaveTo leaves the position at the end of the stream. Without this rewind,
                    // both branches would read zero bytes and fail their length checks.
                    mem.Position = 0;

                    // A dataset larger than this setting is sent in parts through StorePartial
                    // under a single transaction id. Otherwise it goes in a single StoreFileData
                    // call.
                    var max = NovaPacsSettings.MaximumTransmissionSize;
                    if (mem.Length > max)
                    {
                        // One GUID per dataset lets the receiver join the parts. A new one is made
                        // for every call, so a retry starts a new transaction.
                        var transactionGuid = Guid.NewGuid().ToString();
                        while (mem.Position < mem.Length)
                        {
                            // The mode is chosen before Read moves the position. For example, with
                            // max 100 and 250 bytes, the parts are 100 bytes at position 0
                            // (Initial), 100 at 100 (100+100 < 250, Intermediate) and 50 at 200
                            // (200+50 = 250, Final).
                            var length = (int) Math.Min(max, mem.Length - mem.Position);
                            var dataBuffer = new byte[length];

                            PartialDatasetStage mode;
                            if (mem.Position == 0)
                            {
                                mode = PartialDatasetStage.Initial;
                            }
                            else
                            {
                                mode = mem.Position + length < mem.Length ? PartialDatasetStage.Intermediate : PartialDatasetStage.Final;
                            }

                            // A short read from the memory stream counts as failure, so a
                            // truncated part is never sent.
                            if (mem.Read(dataBuffer, 0, dataBuffer.Length) != dataBuffer.Length)
                            {
                                throw new Exception(Strings.FileUploaders0004);
                            }

                            imageProcessor.StorePartial(transactionGuid, dataBuffer, true, mode);
                        }
                    }
                    else
                    {
                        // This branch runs only when the whole dataset fits within the maximum,
                        // and it sends the full byte array in one call.
                        var data = new byte[mem.Length];
                        var read = mem.Read(data, 0, (int) mem.Length);
                        if (read != mem.Length)
                        {
                            throw new Exception(Strings.FileUploaders0005);
                        }

                        imageProcessor.StoreFileData(data, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // All failures, including those from compression and from the remote calls, come
                // out as one wrapped exception.
                throw new Exception("Failed Image Processor Store upload.", ex);
            }
        }
    }

    /// <summary>
    ///     Job consisting of an image file and its destination.
    /// </summary>
    public class ImageUploadJob
    {
        /// <summary>
        ///     File extension for this job type.
        /// </summary>
        public static readonly string JobFileExtension = "upload.xml";

        /// <summary>
        ///     The file containing the image to be uploaded.
        /// </summary>
        public string ImageFile;

        /// <summary>
        ///     The destination PACS archive.
        /// </summary>
        public DatasetArchive Archive;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ImageUploadJob" /> class.
        /// </summary>
        /// <param name="file">The file to be uploaded to the PACS archive.</param>
        /// <param name="archive">The archive to receive the image.</param>
        public ImageUploadJob(string file, DatasetArchive archive)
        {
            // The public fields are what XmlSerializer writes and reads back in
            // ImageUploader.Process. The parameterless constructor below exists for that
            // deserializer.
            ImageFile = file;
            Archive = archive;
        }

        /// <summary>
        ///     Initializes a new empty instance of the <see cref="ImageUploadJob" /> class for serialization.
        /// </summary>
        public ImageUploadJob()
        {
        }
    }

    /// <summary>
    ///     File processor for image upload jobs.
    /// </summary>
    public class MileNexImageUploader : IFileProcessor
    {
        /// <summary>
        ///     Gets the file extension that this processor expects.
        /// </summary>
        public static string ExpectedFileExtension
        {
            get { return MileNexUploadJob.JobFileExtension; }
        }

        #region IJobProcessor Members

        /// <summary>
        ///     Uploads the specified file to the configured server.
        /// </summary>
        /// <param name="filename">The file containing the upload job.</param>
        /// <exception cref="System.IO.FileNotFoundException">Thrown when the job file does not exist.</exception>
        /// <exception cref="System.ApplicationException">Thrown when the upload job cannot be completed.</exception>
        public void Process(string filename)
        {
            if (!File.Exists(filename))
            {
                // As in ImageUploader, a missing job file is reported before the try, so it is not
                // wrapped.
                throw new FileNotFoundException(Strings.FileUploaders0008, filename);
            }

            try
            {
                Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

                MileNexUploadJob job = null;
                var ser = new XmlSerializer(typeof (MileNexUploadJob));
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    job = (MileNexUploadJob) ser.Deserialize(fs);
                }

                Logging.Default.Verbose(string.Format(Strings.FileUploaders0010, Path.GetFileName(job.ImageFile)));

                // The destination comes from settings, not from the job, so every MileNex job goes
                // to the same server.
                var ipaddress = MileNexSettings.ServerAddress;
                var port = MileNexSettings.ServerPort;
                // The TcpClient constructor connects at once, so an unreachable server fails here.
                // The job and image files are then left in place.
                using (var client = new TcpClient(ipaddress, port))
                {
                    using (var fs = new FileStream(job.ImageFile, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        using (var br = new BinaryReader(fs, Encoding.ASCII))
                        {
                            // The whole image is read into memory before any byte is sent.
                            var bytes = br.ReadBytes((int) fs.Length);

                            // Disposing the writer closes the network stream, and the TcpClient is
                            // disposed right after that.
                            using (var bw = new BinaryWriter(client.GetStream(), Encoding.ASCII))
                            {
                                // BinaryWriter.Write(int) writes a four-byte little-endian length
                                // before the data. A 1000-byte image therefore goes out as E8 03
                                // 00 00 followed by the 1000 bytes. The ASCII encoding only
                                // affects string writes, and none are made here.
                                bw.Write(bytes.Length);
                                bw.Write(bytes);
                            }
                        }
                    }
                }
                // The deletes run only after the socket and the image stream are closed.
                File.Delete(filename);
                File.Delete(job.ImageFile);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error completing image upload job to MileNex.", ex);
            }
        }

        #endregion
    }

    /// <summary>
    ///     Job containing an image file to send to MileNex.
    /// </summary>
    public class MileNexUploadJob
    {
        /// <summary>
        ///     File extension for this job type.
        /// </summary>
        public static readonly string JobFileExtension = "milenex.xml";

        /// <summary>
        ///     The file containing the image to be uploaded.
        /// </summary>
        public string ImageFile;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MileNexUploadJob" /> class.
        /// </summary>
        /// <param name="file">The file to be uploaded.</param>
        public MileNexUploadJob(string file)
        {
            // As with ImageUploadJob, the public field and the empty constructor are what
            // XmlSerializer uses.
            ImageFile = file;
        }

        /// <summary>
        ///     Initializes a new empty instance of the <see cref="MileNexUploadJob" /> class for serialization.
        /// </summary>
        public MileNexUploadJob()
        {
        }
    }

    /// <summary>
    ///     File processor for report upload jobs.
    /// </summary>
    public class ReportUploader : IFileProcessor
    {
        /// <summary>
        ///     Stores the report contained in the specified file.
        /// </summary>
        /// <param name="filename">The file containing the report.</param>
        public void Process(string filename)
        {
            try
            {
                string reportText;
                PatientStudyInfo patientStudyInfo;
                RemoteSystem remote;
                bool isPdfReport;

                // LoadReport fills all four out values. If the file has no single Header element,
                // reportText stays empty, and the check below ends the job.
                LoadReport(filename, out patientStudyInfo, out remote, out reportText, out isPdfReport);

                // An empty, whitespace-only or null report text ends the call normally, with no
                // exception and no remote calls.
                if (string.IsNullOrWhiteSpace(reportText))
                {
                    Logging.Default.Verbose("Report is empty.  Terminating upload request.");
                    return;
                }

                // The token is declared outside the try so that the finally can log it out.
                AuthenticationToken token = null;
                try
                {
                    var procedure = new ProcedureIdentifier();

                    try
                    {
                        // A missing or badly formed Ticket, or a failed authentication, throws
                        // here. The catch below handles it, token stays null, and processing goes
                        // on with the job's own study details.
                        token = AuthenticationHelper.Authenticate(remote.Address, remote.Port, new Guid(remote.Ticket));
                        AuthenticationHelper.Attach(token);
                        var service = RemoteServices.GetPatientData(remote.Address, remote.Port);
                        // A null study is turned into an exception so that it takes the same
                        // fallback path as a failed remote call.
                        var studyInfo = service.ReadStudy(patientStudyInfo.StudyUID);
                        if (studyInfo == null)
                            throw new ArgumentException("Unable to find the requested study.");

                        procedure.Accession = studyInfo.Accession;
                        procedure.Modality = studyInfo.Modality;
                        procedure.StudyUID = studyInfo.StudyUID;
                        procedure.PatientGroup = studyInfo.PatientGroup;
                        procedure.PatientID = studyInfo.PatientID;
                        // StartDate is set only from the server's study. The fallback path leaves
                        // it unset.
                        procedure.StartDate = studyInfo.StudyDate;
                    }
                    catch (Exception ex)
                    {
                        Logging.Default.Verbose(
                            "An error occurred attempting to retrieve latest study information for report. " +
                            "Using study info from upload job instead.",
                            ex);
                        // The fallback values come from the Header and StudyInfo attributes that
                        // LoadReport parsed.
                        procedure.Accession = patientStudyInfo.Accession;
                        procedure.Modality = patientStudyInfo.Modality;
                        procedure.StudyUID = patientStudyInfo.StudyUID;
                        procedure.PatientGroup = patientStudyInfo.PatientGroup;
                        procedure.PatientID = patientStudyInfo.PatientID;
                    }

                    // The integration service is reached at the same address and port as the
                    // authentication and patient-data services.
                    var integration = RemotingHelper.GetRemoteObject<IIntegration>(
                        PacsServiceNames.IntegrationService.ToString(),
                        remote.Address,
                        remote.Port);


                    byte[] buffer;
                    try
                    {
                        //report has been received in base64 encoded text and needs to be decoded
                        buffer = Convert.FromBase64String(reportText);
                    }
                    catch (FormatException)
                    {
                        // Text that is not valid base64 is sent as its ASCII bytes. Characters
                        // outside ASCII become '?'.
                        buffer = Encoding.ASCII.GetBytes(reportText);
                    }
                    // Only a report taken from pdfReports is marked PDF. HTML and text reports are
                    // both sent as AUTOTEXT, and a missing UserID becomes 0.
                    var report = new ReportInfo
                    {
                        Format = isPdfReport ? ReportFormat.PDF : ReportFormat.AUTOTEXT,
                        ReportingUser = remote.UserID ?? 0,
                        Type = Meltavex.Integration.RIS.ReportType.TEXT,
                        State = ReportState.Signed,
                    };

                    integration.CreateReport(procedure, report, buffer);
                }
                finally
                {
                    // Logout runs only when authentication returned a token, and it also runs when
                    // CreateReport throws.
                    if (token != null)
                    {
                        AuthenticationHelper.LogOut(token);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including XML parse errors from LoadReport, reaches the caller
                // under this one message.
                throw new Exception("Unable to store report.", ex);
            }
        }


        /// <summary>
        /// Reads the job XML into the out values. Header data is optional, but a RemoteSystem and a
        /// StudyInfo element must each appear exactly once, either in the document itself or in its
        /// metaData fragment.
        /// </summary>
        private static void LoadReport(string filename, out PatientStudyInfo patientStudyInfo,
            out RemoteSystem remote, out string reportText, out bool isPdfReport)
        {
            var xd = new XmlDocument();
            // A null resolver stops the document from loading external DTDs or entities, and the
            // same is done for the inner document below.
            xd.XmlResolver = null;
            xd.Load(filename);
            // The defaults make sure every out value is assigned even when no Header is present.
            remote = new RemoteSystem();
            patientStudyInfo = new PatientStudyInfo();
            reportText = "";
            isPdfReport = false;

            try
            {
                if (xd.GetElementsByTagName("Header").Count == 1)
                {
                    LoadMessageInfo(xd, patientStudyInfo, out reportText, out isPdfReport);
                }

                var nodes = xd.GetElementsByTagName("metaData");

                // When the first child of the first metaData element is a CDATA section, its
                // HTML-decoded text is wrapped in a NovaData root so that several top-level
                // elements can parse. It then replaces xd, so RemoteSystem and StudyInfo are read
                // from that fragment and not from the outer document.
                if (nodes.Count > 0 && nodes[0].ChildNodes.Count > 0 &&
                    nodes[0].ChildNodes[0] is XmlCDataSection)
                {
                    var metaData = nodes[0].ChildNodes[0] as XmlCDataSection;
               
                    xd = new XmlDocument();
                    xd.XmlResolver = null;
                    var content =string.Format("<NovaData>{0}</NovaData>", System.Net.WebUtility.HtmlDecode(metaData.Data));
                    xd.LoadXml(content);
                }

                LoadRemoteInfo(xd, remote);
                LoadStudyInfo(xd, patientStudyInfo);
            }
            catch (Exception ex)
            {
                // Errors from the helpers, including bad Port or UserID numbers, are rethrown as
                // InvalidDataException naming the file.
                throw new InvalidDataException("Unable to parse xml document " + filename + ".", ex);
            }
        }

        /// <summary>
        /// Copies the optional Header attributes into patientStudyInfo and picks one report body.
        /// Text attributes are HTML-decoded, and a date that fails DateTime.TryParse under the
        /// current culture is silently skipped.
        /// </summary>
        private static void LoadMessageInfo(XmlDocument xd, PatientStudyInfo patientStudyInfo, out string reportText,
            out bool isPdfReport)
        {
            reportText = "";
            isPdfReport = false;

            var header = (XmlElement) xd.GetElementsByTagName("Header")[0];
            DateTime tempDateTime;
            DateTime tempDate;

            var a = header.Attributes.GetNamedItem("patientID");
            if (a != null)
                patientStudyInfo.PatientID = System.Net.WebUtility.HtmlDecode(a.Value);

            a = header.Attributes.GetNamedItem("lastname");
            if (a != null)
                patientStudyInfo.LastName = System.Net.WebUtility.HtmlDecode(a.Value);

            a = header.Attributes.GetNamedItem("firstname");
            if (a != null)
                patientStudyInfo.FirstName = System.Net.WebUtility.HtmlDecode(a.Value);

            a = header.Attributes.GetNamedItem("patientDOB");
            if (a != null)
                if (DateTime.TryParse(a.Value, out tempDate))
                    patientStudyInfo.BirthTime = tempDate;

            a = header.Attributes.GetNamedItem("studyID");
            if (a != null)
                patientStudyInfo.StudyUID = System.Net.WebUtility.HtmlDecode(a.Value);

            a = header.Attributes.GetNamedItem("studyDateTime");
            if (a != null)
                if (DateTime.TryParse(a.Value, out tempDateTime))
                    patientStudyInfo.StudyDate = tempDateTime;

            a = header.Attributes.GetNamedItem("modality");
            if (a != null)
                patientStudyInfo.Modality = System.Net.WebUtility.HtmlDecode(a.Value);

            var reports = xd.GetElementsByTagName("reports");
            // Exactly one reports element is required. Zero or several throw.
            if (reports.Count != 1)
                throw new InvalidDataException("One 'reports' element is required in the xml file.");
            var reportsNode = reports[0];
            var pdfNodes = reportsNode.SelectNodes("descendant::pdfReports");
            XmlNode reportNode = null;
            // The order of preference is pdfReports, then htmlReports, then textReports, and only
            // the first match of the chosen kind is used. The descendant axis finds these at any
            // depth under reports.
            if (pdfNodes.Count > 0)
            {
                //find the pdf report
                reportNode = pdfNodes[0];
                isPdfReport = true;
            }
            else
            {
                var htmlNodes = reportsNode.SelectNodes("descendant::htmlReports");
                if (htmlNodes.Count > 0)
                {
                    //find the html report
                    reportNode = htmlNodes[0];
                }
                else
                {
                    var textNodes = reportsNode.SelectNodes("descendant::textReports");
                    if (textNodes.Count < 1)
                        throw new InvalidDataException("At least one html or text report required.");
                    //find the text report
                    reportNode = textNodes[0];
                }
            }

            var reportList = reportNode.SelectNodes("descendant::report");
            if (reportList.Count < 1)
                throw new InvalidDataException("No report node.");
            reportNode = reportList[0];
            // If the first child is a CDATA section, its Data is used. Otherwise Value is used,
            // which is null for an element child. A null reportText makes Process stop early
            // through its IsNullOrWhiteSpace check.
            if (reportNode.ChildNodes.Count > 0)
            {
                var reportContent = reportNode.ChildNodes[0];
                if (reportContent is XmlCDataSection)
                {
                    var cdataSection = reportContent as XmlCDataSection;
                    reportText = cdataSection.Data;
                }
                else
                {
                    reportText = reportContent.Value;
                }
            }
            else
            {
                // A report element with no children has a null Value, so this path also leads to
                // the early return in Process.
                reportText = reportNode.Value;
            }
        }

        /// <summary>
        /// Requires exactly one RemoteSystem element. Each attribute is optional, but a Port or
        /// UserID that is present and not numeric makes int.Parse or long.Parse throw.
        /// </summary>
        private static void LoadRemoteInfo(XmlDocument xd, RemoteSystem remote)
        {
            var currentNodes = xd.GetElementsByTagName("RemoteSystem");
            if (currentNodes.Count != 1)
                throw new InvalidDataException("One RemoteSystem element is required in the xml file.");
            var currentNode = currentNodes[0];

            var a = currentNode.Attributes.GetNamedItem("Address");
            if (a != null)
                remote.Address = a.Value;

            a = currentNode.Attributes.GetNamedItem("Port");
            if (a != null)
                remote.Port = int.Parse(a.Value);

            a = currentNode.Attributes.GetNamedItem("Ticket");
            if (a != null)
                remote.Ticket = a.Value;

            a = currentNode.Attributes.GetNamedItem("UserID");
            if (a != null)
                remote.UserID = long.Parse(a.Value);
        }

        /// <summary>
        /// Requires exactly one StudyInfo element and throws otherwise. Unlike the Header values,
        /// these attributes are not HTML-decoded.
        /// </summary>
        private static void LoadStudyInfo(XmlDocument xd, PatientStudyInfo patientStudyInfo)
        {
            var currentNodes = xd.GetElementsByTagName("StudyInfo");
            if (currentNodes.Count != 1)
                throw new InvalidDataException("One ReportingPhysician element is required in the xml file");
            var currentNode = currentNodes[0];

            var a = currentNode.Attributes.GetNamedItem("Accession");
            if (a != null)
                patientStudyInfo.Accession = a.Value;

            a = currentNode.Attributes.GetNamedItem("PatientGroup");
            if (a != null)
                patientStudyInfo.PatientGroup = a.Value;

            a = currentNode.Attributes.GetNamedItem("FacilityName");
            if (a != null)
                patientStudyInfo.FacilityName = a.Value;
        }

        #region Nested type: RemoteSystem

        /// <summary>
        /// Holds the connection and identity read from the RemoteSystem element. UserID is nullable
        /// so that a missing attribute can be told apart and later turned into 0.
        /// </summary>
        private class RemoteSystem
        {
            public string Address;
            public int Port;
            public string Ticket;
            public long? UserID;
            public string Name;
        }

        #endregion
    }
}
