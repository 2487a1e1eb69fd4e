using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;
using Meltavex.PACS.Data;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Provides information used by the IDicomFileCache, <see cref="ICacheDicomFile"/> service.
    /// </summary>
    public sealed class CacheDicomFileParams : ExecutableParams<string>
    {

        /// <summary>
        /// Records the data source the file came from, for use by the cache service.
        /// </summary>
        private DataSource _ds;
        private DicomFile _df;

        /// <summary>
        /// Gets/sets the <see cref="DataSource"/> that the <see cref="DicomFile"/> was retreived from.
        /// </summary>
        public DataSource Datasource
        {
            get { return _ds; }
            set { _ds = value; }
        }
        /// <summary>
        /// Gets/sets the <see cref="DicomFile"/>.
        /// </summary>
        public DicomFile DicomFile
        {
            get { return _df; }
            set { _df = value; }
        }
    }
}
