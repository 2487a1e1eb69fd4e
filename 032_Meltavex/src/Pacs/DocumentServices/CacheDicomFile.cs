/*
 * Ensures a DICOM file has a copy at a cache path built from its patient, study, series and
 * instance attributes, and returns that path as the task result. OnExecute validates the
 * parameters, then calls ShouldCacheDicomFile, which computes the path through CreateFileName and
 * checks whether a file already exists there. If none exists, CacheFile builds a new DicomFile
 * from clones of the source metadata and data set and passes it to ClientPatientData.CacheImage.
 * Both branches store the same path in execParams.Result, and GetCompletedEventArgs hands it to
 * completion subscribers.
 */
#region Using Directives

using System;
using System.ComponentModel;
using Meltavex.Libraries;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.PACS.Data;
using Meltavex.Pacs.ComponentModel;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region CacheDicomFile Class

    /// <summary>
    /// The Executable task for caching a DicomFile.
    /// </summary>
    public sealed class CacheDicomFile : Executable<CacheDicomFileParams>, ICacheDicomFile
    {
        #region Constructors and Destructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CacheDicomFile()
        {
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// This is where the actual caching of the file happens.
        /// </summary>
        /// <param name="execParams">The parameters for this task.</param>
        protected override void OnExecute(CacheDicomFileParams execParams)
        {
            #region Validation

            // A null parameter object fails fast as an argument error, while a missing DicomFile
            // inside it is treated as an invalid task state.
            if (execParams == null)
            {
                throw new ArgumentNullException("execParams");
            }

            if (execParams.DicomFile == null)
            {
                throw new InvalidOperationException("No Dicom file specified to cache.");
            }

            #endregion

            // The existence check and the later write are separate steps, so a file created by
            // something else in between is not detected here.
            if (this.ShouldCacheDicomFile(execParams.DicomFile))
            {
                // We do not exist, so cache us.
                this.CacheFile(execParams);
            }
            else
            {
                // We apparently already exist, so return our filename.
                execParams.Result = this.CreateFileName(execParams.DicomFile);
            }
        }

        /// <summary>
        /// Gets the async completion event args.
        /// </summary>
        /// <param name="ex">An exception if one occurred.  If there was no exception then ex should be null.</param>
        /// <param name="cancelled">Whether or not the task was cancelled.</param>
        /// <param name="userState">The userState.</param>
        /// <returns>The event args.</returns>
        protected override AsyncCompletedEventArgs GetCompletedEventArgs(Exception ex, bool cancelled, CacheDicomFileParams userState)
        {
            // Result holds the cache path whether the file was just cached or already present.
            return new CacheDicomFileCompletedEventArgs(ex, cancelled, userState, userState.Result);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The source MetaData must be an IODLegacy, or the cast throws InvalidCastException before
        /// anything is cached.
        /// </summary>
        private void CacheFile(CacheDicomFileParams e)
        {
            // The new DicomFile is built from clones, so the module views and CacheImage read that
            // object instead of the caller's DicomFile.
            DicomFile dicomFile = new DicomFile
                                  {
                                      MetaData = new MetaDataIod(((IODLegacy)e.DicomFile.MetaData).BaseElementList.Clone()),
                                      DataSet = e.DicomFile.DataSet.Clone()
                                  };

            // To cache, simply save the file.
            SOPCommonModuleIOD sopCommonModuleIod = new SOPCommonModuleIOD(dicomFile.DataSet);
            GeneralStudyModuleIOD generalStudyModuleIod = new GeneralStudyModuleIOD(dicomFile.DataSet);
            GeneralSeriesModuleIOD generalSeriesModuleIod = new GeneralSeriesModuleIOD(dicomFile.DataSet);
            NRPatientModuleIOD patientModuleIod = new NRPatientModuleIOD(dicomFile.DataSet);

            // The attributes passed here are the same ones CreateFileName uses, so the reported
            // path matches the identity of the cached image.
            ClientPatientData.CacheImage(
                dicomFile, 
                patientModuleIod.PatientGroup,
                ((PatientModuleIOD)patientModuleIod).PatientID,
                generalStudyModuleIod.StudyInstanceUID,
                generalSeriesModuleIod.Modality,
                generalSeriesModuleIod.SeriesInstanceUID,
                sopCommonModuleIod.InstanceNumber,
                true);

            // The path is computed from the new DicomFile, whose data set was cloned from the
            // source, so it should equal the path checked in ShouldCacheDicomFile.
            e.Result = this.CreateFileName(dicomFile);
        }

        private bool ShouldCacheDicomFile(DicomFile dicomFile)
        {
            // Returns true only when nothing exists at the computed path, so an existing file of
            // any content counts as already cached.
            return !System.IO.File.Exists(this.CreateFileName(dicomFile));
        }
        
        /// <summary>
        /// The folder depends on patient group, patient ID and study UID. The file name depends on
        /// modality, series UID and instance number.
        /// </summary>
        private string CreateFileName(DicomFile dicomFile)
        {
            SOPCommonModuleIOD sopCommonModuleIod = new SOPCommonModuleIOD(dicomFile.DataSet);
            GeneralStudyModuleIOD generalStudyModuleIod = new GeneralStudyModuleIOD(dicomFile.DataSet);
            GeneralSeriesModuleIOD generalSeriesModuleIod = new GeneralSeriesModuleIOD(dicomFile.DataSet);
            NRPatientModuleIOD patientModuleIod = new NRPatientModuleIOD(dicomFile.DataSet);

            return System.IO.Path.Combine(
                DicomFileSystem.Instance.CreateCacheFolderName(
                    patientModuleIod.PatientGroup,
                    ((PatientModuleIOD)patientModuleIod).PatientID,
                    generalStudyModuleIod.StudyInstanceUID),
                DicomFileSystem.Instance.CreateFileName(
                    generalSeriesModuleIod.Modality,
                    generalSeriesModuleIod.SeriesInstanceUID,
                    sopCommonModuleIod.InstanceNumber));
        }

        #endregion
    }

    #endregion
}
