using System;
using System.ComponentModel;
using System.IO;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Instrumentation;
using Meltavex.Libraries;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Base class for <see cref="IExecutable"/> services that return a cached or original version of a <see cref="DicomFile"/>
    /// from a data source.
    /// </summary>
    public abstract class DicomFileFromDatasource : Executable<DicomFileFromDatasourceParams>, IDicomFileFromDatasource
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected DicomFileFromDatasource()
        {
        }

        #endregion Constructors

        #region Protected Members

        /// <summary>
        /// Loads a Dicom file from a datasource when no valid cached copy is available.
        /// </summary>
        /// <param name="execParams">An instance of DicomFileFromDatasourceParams.</param>
        protected abstract void OnLoadDicomFile(DicomFileFromDatasourceParams execParams);

        /// <summary>
        /// Executes the service.
        /// </summary>
        /// <param name="execParams">An instance of DicomFileFromDatasourceParams.</param>
        protected override void OnExecute(DicomFileFromDatasourceParams execParams)
        {
            // Null params are rejected here, before the try block, so the caller gets the argument
            // error without an exception report being written.
            if (execParams == null)
            {
                throw new ArgumentNullException("execParams");
            }
            try
            {
                LoadDicomFile(execParams);
            }
            catch (Exception ex)
            {
                // The request parameters are attached to the report so the failing patient, study
                // and instance can be identified afterwards.
                LoggingExtensions.CreateMeltavexExceptionReport(ex, new object[] { execParams });
                // Rethrowing with "throw ex" resets the stack trace to this method; the report
                // written above still holds the original trace.
                throw ex;
            }
        }

        /// <summary>
        /// Creates the event arguments for the completed event.
        /// </summary>
        /// <param name="ex">Any error that occurs during the asynchronous operation.</param>
        /// <param name="cancelled"><c>True</c> if the asynchronous operation is cancelled.</param>
        /// <param name="userState">The parameters of the operation.</param>
        /// <returns>An instance of <see cref="DicomFileFromDatasourceCompletedEventArgs"/>.</returns>
        protected override AsyncCompletedEventArgs GetCompletedEventArgs(Exception ex, bool cancelled, DicomFileFromDatasourceParams userState)
        {
            // userState.Result is null when neither the cache nor the data source produced a file,
            // for example when SOPInstanceUID is "0" and no cached copy exists.
            return new DicomFileFromDatasourceCompletedEventArgs(ex, cancelled, userState, userState.Result);
        }

        #endregion Protected Members

        #region Private Members

        private void LoadDicomFile(DicomFileFromDatasourceParams e)
        {
            // The cache is always tried first. The data source is only asked when the cache misses
            // and the SOP instance UID is not the literal "0", so a "0" request with no cached
            // copy ends with a null result and no error.
            if (!TryLoadFromCache(e) && e.SOPInstanceUID != "0")
            {
                OnLoadDicomFile(e);
            }
        }

        /// <summary>
        /// Returns true only when a cached file exists, opens, and carries a file version at least
        /// CurrentFileVersion. Stale or unreadable cache files are deleted so the next request does
        /// not hit them again.
        /// </summary>
        private bool TryLoadFromCache(DicomFileFromDatasourceParams e)
        {
            bool loaded = false;
            // The path is built from patient group, patient ID, study, modality, series and
            // instance number; the SOP instance UID plays no part, so two instances sharing these
            // values map to one cache file.
            string path = GetCacheFilePath(e);
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                DicomFile df = null;
                try
                {
                    df = DicomFile.FromFile(path);
                    // Example: a cached file at version 2 with CurrentFileVersion 3 is closed,
                    // disposed and deleted, and the caller falls through to the data source.
                    // Version 3 or higher is kept.
                    if (new NRSOPCommonModuleIOD(df.DataSet).MeltavexFileVersion < e.CurrentFileVersion)
                    {
                        // The file has to be closed and disposed before File.Delete, or the delete
                        // may fail on an open handle.
                        df.Close();
                        df.Dispose();
                        df = null;
                        File.Delete(path);
                    }
                    else
                    {
                        loaded = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading or checking the version deletes the cache file, so
                    // a corrupt copy is replaced by a fresh load. If File.Delete throws here, the
                    // exception escapes before the file is disposed or the error is logged.
                    File.Delete(path);
                    if (df != null)
                    {
                        df.Dispose();
                    }
                    // The error is only logged, not rethrown, so a broken cache entry degrades to
                    // a normal data-source load.
                    OnLogRequest(new LogRequestEventArgs("Unexpected error occurred while loading Dicom file from local cache.", LogLevel.Error, ex, null));
                }
                finally
                {
                    // Result is assigned only on success, so a discarded or failed cache file
                    // never reaches the caller.
                    if (loaded)
                    {
                        e.Result = df;
                    }
                }
            }
            return loaded;
        }

        private string GetCacheFilePath(DicomFileFromDatasourceParams e)
        {
            return Path.Combine(
                DicomFileSystem.Instance.CreateCacheFolderName(e.PatientGroup, e.PatientID, e.StudyInstanceUID),
                DicomFileSystem.Instance.CreateFileName(e.Modality, e.SeriesInstanceUID, e.InstanceNumber));
        }

        #endregion Private Members
    }
}
