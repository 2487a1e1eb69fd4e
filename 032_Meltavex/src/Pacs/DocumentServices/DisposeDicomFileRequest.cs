using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Request to the <see cref="DisposeDicomFileRequestProcessorService"/> service.
    /// </summary>
    /// <example>
    /// This sample shows how you can use the <see cref="DisposeDicomFile"/> service as a <see cref="Request"/> to the 
    /// <see cref="DisposeDicomFileRequestProcessorService"/> service for disposing a <see cref="DicomFile"/>.
    /// To explicitly use <see cref="DisposeDicomFileRequestProcessorService"/>, you set the 
    /// <see cref="DisposeDicomFile.DicomFile "/>. Once the DicomFile is set, 
    /// <see cref="DisposeDicomFileRequestProcessorService.ExecuteRequest(DisposeDicomFileRequest) "/> is called 
    /// to dispose the Dicom File.
    /// <code>
    /// using System;
    /// using System.Windows.Forms;
    /// using Meltavex.Common.DicomData;
    /// using Meltavex.Pacs.DocumentServices;
    /// using Meltavex.Pacs.ComponentModel;
    ///
    /// public class Form1 : Form
    /// {
    ///     private DisposeDicomFileRequestProcessorService _disposeService;
    ///     private DicomFile df;
    ///
    ///     #region Constructor
    ///
    ///     public Form1()
    ///     {
    ///         _disposeService = new DisposeDicomFileRequestProcessorService();
    ///         
    ///         string testDicom = Path.Combine(MeltavexApplication.ApplicationFilePath, @"Data\Dicom Files\sample.dcm");
    ///         this.df = DicomFile.FromFile(testDicom);
    ///     }
    ///
    ///     #endregion
    ///
    ///     #region Private Methods
    ///
    ///     private void A_Sync()
    ///     {
    ///         DisposeDicomFileRequest request = new DisposeDicomFileRequest();            
    ///         request.DicomFile = this.df;            
    ///
    ///         request.Completed += (sender, e) =>
    ///         {
    ///             Console.WriteLine("eeeeee");
    ///         };
    ///             
    ///         _disposeService.ExecuteRequest(request);
    ///             
    ///     }
    ///        
    ///
    ///     #endregion
    /// }
    /// </code>
    /// </example>
    /// <seealso cref="DisposeDicomFile"/>
    public sealed class DisposeDicomFileRequest : Request
    {
        /// <summary>
        /// All request state lives in this params object.
        /// </summary>
        private DisposeDicomFileParams _p;

        /// <summary>
        /// Default constructor
        /// </summary>
        public DisposeDicomFileRequest()
            : base()
        {
            // The params are created here so the forwarding property never meets a null.
            _p = new DisposeDicomFileParams();
        }
            
        /// <summary>
        /// Gets or sets the <see cref="DicomFile"/> for disposal.
        /// </summary>
        public DicomFile DicomFile
        {
            // The file passed to the dispose service. The request only forwards the reference and
            // does not dispose it itself.
            get { return _p.DicomFile; }
            set { _p.DicomFile = value; }
        }

        /// <summary>
        /// Gets the parameters for the <see cref="DisposeDicomFile"/> service.
        /// </summary>
        /// <value>A <see cref="DisposeDicomFileParams"/> object.</value>
        public override object ExecutableParameters
        {
            // The same params instance is returned on every call.
            get { return _p; }
        }
    }
}
