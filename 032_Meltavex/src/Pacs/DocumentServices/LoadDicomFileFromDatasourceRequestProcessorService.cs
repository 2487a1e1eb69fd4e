/*
 * Declares the processor that loads DICOM files from a data source by creating
 * LoadDicomFileFromDatasource tasks. Its prioritizer and other shared behaviour come from
 * DicomFileFromDatasourceRequestProcessorService.
 */
#region Using Directives

using Meltavex.Pacs.ComponentModel;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region ILoadDicomFileFromDatasourceRequestProcessorService Interface

    /// <summary>
    /// Extends the shared datasource processor interface without adding members, so this processor
    /// can be registered under its own type.
    /// </summary>
    internal interface ILoadDicomFileFromDatasourceRequestProcessorService : IDicomFileFromDatasourceRequestProcessorService
    {
    }

    #endregion

    #region LoadDicomFileFromDatasourceRequestProcessorService Class

    public sealed class LoadDicomFileFromDatasourceRequestProcessorService : DicomFileFromDatasourceRequestProcessorService,
        ILoadDicomFileFromDatasourceRequestProcessorService
    {
        #region Constructors and Destructor

        public LoadDicomFileFromDatasourceRequestProcessorService()
        {
            // Only the concurrency limit is set here, allowing one load at a time.
            this.MaximumSimultaneousExecutingRequests = 1;
        }

        #endregion

        #region Overrides

        protected override IExecutable CreateExecutable()
        {
            // Each request runs on a new task instance.
            return new LoadDicomFileFromDatasource();
        }

        protected override void RegisterServices()
        {
            base.RegisterServiceInterface(typeof(ILoadDicomFileFromDatasourceRequestProcessorService));
        }
        #endregion
    }

    #endregion
}
