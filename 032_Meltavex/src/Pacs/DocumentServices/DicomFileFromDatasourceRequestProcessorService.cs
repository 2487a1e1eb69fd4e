using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Provides a base class for request processor services that return a cached Dicom file from a
    /// <see cref="Meltavex.PACS.Data.DataSource"/> via a <see cref="DicomFileFromDatasource"/> service.
    /// </summary>
    public abstract class DicomFileFromDatasourceRequestProcessorService :
        RequestProcessorService<DicomFileFromDatasourceRequest>, IDicomFileFromDatasourceRequestProcessorService
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DicomFileFromDatasourceRequestProcessorService()
        {
            // Display name of this processor.
            Name = "Load Dicom files from datasource";
            // Requests are executed one at a time.
            MaximumSimultaneousExecutingRequests = 1;
        }

        /// <summary>
        /// Gets the Request Prioritizer service that is used to determine the priority of the requests added to this service request processor.
        /// </summary>
        public override IRequestPrioritizer RequestPrioritizer
        {
            // The prioritizer is looked up on every access rather than cached, so it can be
            // replaced after construction.
            get { return GetService<IDicomFileFromDatasourceRequestPrioritizer>(); }
        }

    }
}
