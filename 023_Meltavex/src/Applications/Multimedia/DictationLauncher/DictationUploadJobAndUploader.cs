/*
 * Describes a dictation upload request as an XML-serializable job and carries it out.
 * DictationUploadJob bundles the dictation file path, remoting connection details and the
 * procedure, patient and report data, while ConnectionInfo holds the remoting target on its own.
 * DictationUploader.Process deserializes a job file, reads the referenced dictation into memory,
 * gets a remote IIntegration object from the job's connection info and uploads the report with the
 * dictation bytes. Only after the upload call returns are the job file and the dictation file
 * deleted.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Meltavex.Integration.RIS;
using Meltavex.Utilities;
using Meltavex.Instrumentation;
using Meltavex.Common.Remoting;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
    /// <summary>
    /// The "job" object that will be passed between the Dictation Uploader and Dictation Launcher.
    /// </summary>
    public class DictationUploadJob
    {
        /// <summary>
        /// Job files end in this suffix, which DictationUploader exposes through
        /// ExpectedFileExtension.
        /// </summary>
        public static readonly string JobFileExtension = "upload.xml";

        /// <summary>
        /// Path of the media file that Process reads in full and deletes after a successful upload.
        /// </summary>
        public string DictationFile;
        public ConnectionInfo ConnectionInfo;
        public ProcedureIdentifier ProcedureIdentifier;
        public Patient Patient;
        public ReportInfo ReportInfo;

        public DictationUploadJob(string file, ConnectionInfo connectionInfo, ProcedureIdentifier procedureIdentifier, Patient patient, ReportInfo reportInfo)
        {
            this.DictationFile = file;
            this.ConnectionInfo = connectionInfo;
            this.ProcedureIdentifier = procedureIdentifier;
            this.Patient = patient;
            this.ReportInfo = reportInfo;
        }

        /// <summary>
        /// Class required to have a no-arg constructor in order to use XMLSerializer.
        /// </summary>
        public DictationUploadJob()
        {
        }
    }

    /// <summary>
    /// Part of the DictationUploadJob above.  Seperating these pieces of information so that 
    /// other classes can use. 
    /// </summary>
    public class ConnectionInfo
    {
        public string RemotingObject;
        public string Address;
        public Int32 Port;

        /// <summary>
        /// Both strings start as null and the port as 0 until they are assigned or filled in by
        /// deserialization.
        /// </summary>
        public ConnectionInfo()
        {
            this.RemotingObject = null;
            this.Address = null;
            this.Port = 0;
        }
    }

    public class DictationUploader : IFileProcessor
    {
        public void Process(string jobFile)
        {
            // This check sits outside the try block, so a missing job file surfaces as
            // FileNotFoundException rather than the wrapped ApplicationException.
            if (!File.Exists(jobFile))
            {
                throw new FileNotFoundException(Meltavex.Multimedia.DictationLauncher.Strings.FileNotFoundDictationUploadJobFile, jobFile);
            }

            try
            {
                DictationUploadJob job = null;
                XmlSerializer jobFileSerializer = new XmlSerializer(typeof(DictationUploadJob));
                byte[] dictationBytes;

                using (
                    FileStream fsJob = new FileStream(jobFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    job = (DictationUploadJob)jobFileSerializer.Deserialize(fsJob);
                }
                // The byte array is sized from the stream length, so the whole dictation is held
                // in memory for the upload.
                using (FileStream fsMedia = File.OpenRead(job.DictationFile))
                {
                    dictationBytes = new byte[fsMedia.Length];
                    fsMedia.Read(dictationBytes, 0, dictationBytes.Length);
                }
                IIntegration integration = RemotingHelper.GetRemoteObject<IIntegration>(job.ConnectionInfo.RemotingObject,
                                                                                        job.ConnectionInfo.Address,
                                                                                        job.ConnectionInfo.Port);
                Instrumentation.Logging.Default.Verbose(String.Format("Uploading {0} to {1}:{2}.",
                                                                       Path.GetFileName(job.DictationFile),
                                                                       job.ConnectionInfo.Address,
                                                                       job.ConnectionInfo.Port));
                // If the upload throws, neither delete runs and both files stay on disk.
                integration.UploadReport(job.ProcedureIdentifier, job.Patient, job.ReportInfo, dictationBytes);
                // The job file is removed first, then the dictation it points to.
                File.Delete(jobFile);
                File.Delete(job.DictationFile);
            }
            catch (Exception ex)
            {
                // Every failure inside the try, from deserialization to deletion, is rethrown with
                // the original exception kept as the inner exception.
                throw new ApplicationException("Error completing dictation upload job.", ex);
            }
        }

        public static string ExpectedFileExtension { get { return DictationUploadJob.JobFileExtension; } }
    }
}
