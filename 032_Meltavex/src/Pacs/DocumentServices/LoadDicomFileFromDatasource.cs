#region Using Directives

using System.ComponentModel;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.ComponentModel;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region LoadDicomFileFromDatasource Class

    public sealed class LoadDicomFileFromDatasource : DicomFileFromDatasource, ILoadDicomFileFromDatasource
    {
        #region Constructors and Destructor

        public LoadDicomFileFromDatasource()
            : base()
        {
        }

        #endregion

        /// <summary>
        /// Progress is reported as 50 after the bytes arrive and before parsing; no other progress
        /// value is raised here.
        /// </summary>
        protected override void OnLoadDicomFile(DicomFileFromDatasourceParams execParams)
        {
            // Load the data from the Datasource
            byte[] dicomFile = this.GetImageDataFromDataSource(execParams);

            // notify that we are 50% complete with loading the file but have to parse it.
            this.OnProgressChanged(new ProgressChangedEventArgs(50, execParams));

            // Parse the byte[] into a DicomFile.
            execParams.Result = this.ParseDicomFileFromBytes(dicomFile);
        }

        #region Private Methods

        private byte[] GetImageDataFromDataSource(DicomFileFromDatasourceParams execParams)
        {
            DataSource source = execParams.Datasource;
            // If we use a cache, we shouldn't connect to the datasource if we aren't online
            if (execParams.Cached && execParams.CacheDatasource != null && execParams.CacheDatasource.Status != DataSourceStatus.Unavailable)
            {
                // Don't overwrite the referenced datasource, since we want to be able to use it.
                source = execParams.CacheDatasource;
            }
            // Whether the bytes came from a cache is reported by the read but not used further.
            bool fromCache;
            byte[] readImageFile;
            readImageFile = source.PatientData.ReadImageFile(new DicomDatasetIdentifier()
            {
                PatientGroup = execParams.PatientGroup,
                PatientID = execParams.PatientID,
                StudyUID = execParams.StudyInstanceUID,
                SeriesModality = execParams.Modality,
                SeriesUID = execParams.SeriesInstanceUID,
                ImageNum = execParams.InstanceNumber,
                InstanceUID = execParams.SOPInstanceUID
            }, out fromCache);
            return readImageFile;
        }

        private DicomFile ParseDicomFileFromBytes(byte[] bytes)
        {
            // The stream wraps the array without copying, is read-only, and exposes its buffer.
            using (MemoryStream ms = new MemoryStream(bytes, 0, bytes.Length, false, true))
            {
                return Meltavex.Common.DicomData.DicomFile.FromStream(ms);
            }
        }

        #endregion
    }

    #endregion
}
