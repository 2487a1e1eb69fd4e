using Meltavex.PACS.Data;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// A <see cref="Request"/> to the <see cref="CacheDicomFile"/> service.
    /// </summary>
    /// <example>
    /// This sample shows how you can use the <see cref="CacheDicomFile"/> service as a <see cref="Request "/> to 
    /// the <see cref="CacheDicomFileRequestProcessorService"/>.
    /// To explicitly use the request processor to cache a file, you set the Datasource and DicomFile members.
    /// Once the Dicom file is cached, you use se the <see cref="CacheFilePath"/> member to view a valid path for 
    /// the cached file.
    /// <code>
    /// using System;
    /// using System.Windows.Forms;
    /// using Meltavex.Common.DicomData;
    /// using Meltavex.Pacs.Data;
    /// using Meltavex.Pacs.DocumentServices;
    /// using Meltavex.Pacs.ComponentModel;
    ///
    /// public class Form1 : Form
    /// {
    ///     private IDicomFileCacheService _cacheService;
    ///     private DataSourceService _dataSourceService;
    ///
    ///     #region Constructor
    ///
    ///     public Form1()
    ///     {
    ///         _dataSourceService = new DataSourceService();            
    ///         _cacheService = new CacheDicomFileRequestProcessorService();
    ///
    ///         DataSource dataSource = (DataSource)_dataSourceService.GetItem("DBF;__2.dbf", 0).Data;
    ///
    ///         CacheDicomFileRequest r = new CacheDicomFileRequest();
    ///
    ///         r.Datasource = dataSource;
    ///         r.DicomFile = DicomFile.FromFile(MeltavexApplication.ApplicationFilePath + @"Data\Dicom Files\sample.dcm");
    ///
    ///         r.Completed += (sender, e) =>
    ///         {
    ///             Console.WriteLine(e.CacheFilePath);
    ///         };
    ///
    ///         _cacheService.ExecuteRequest(r);
    ///     }
    /// }
    /// </code>
    /// </example>
    /// <seealso cref="CacheDicomFile"/>
    /// <seealso cref="CacheDicomFileParams"/>
    public sealed class CacheDicomFileRequest : Request
    {
        /// <summary>
        /// The request holds a single params object for its lifetime, and its properties read and
        /// write it directly.
        /// </summary>
        private CacheDicomFileParams _p;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CacheDicomFileRequest()
            : base()
        {
            // The params are created up front, so the property accessors never meet a null.
            _p = new CacheDicomFileParams();
        }

        /// <summary>
        /// Gets or sets the <see cref="DataSource"/> for retrieving the <see cref="DicomFile"/>.
        /// </summary>
        /// <value>The data source.</value>
        public DataSource Datasource
        {
            // Data source the file came from, passed on to the cache service.
            get { return _p.Datasource; }
            set { _p.Datasource = value; }
        }


        /// <summary>
        /// Gets or sets the <see cref="DicomFile"/> to cache.
        /// </summary>
        public DicomFile DicomFile
        {
            // The file to be written to the cache; the completed event reports the resulting path.
            get { return _p.DicomFile; }
            set { _p.DicomFile = value; }
        }

        /// <summary>
        /// Gets the parameters for the <see cref="CacheDicomFile"/> service.
        /// </summary>
        /// <value>A <see cref="CacheDicomFileParams"/> object.</value>
        public override object ExecutableParameters
        {
            // The processor passes this same params object to the executable, so values set after
            // the request has been queued are seen by the service.
            get { return _p; }
        }
    }
}
