using System;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// A <see cref="Request"/> for the <see cref="SaveDicomFileRequestProcessorService"/> service.
    /// </summary>
    /// <example>
    /// This sample shows how to use the <see cref="SaveDicomFile"/> service as a <see cref="Request"/> to the 
    /// <see cref="SaveDicomFileRequestProcessorService"/> request processor to save a Dicom file.
    /// To explicitly use the <see cref="SaveDicomFileRequestProcessorService"/> service, you must first place
    /// the the DicomFile you want to save in the <see cref="SaveDicomFileParams.DicomFile"/> member. 
    /// Once you have added the DicomFile you need the call the 
    /// <see cref="SaveDicomFileRequestProcessorService.ExecuteRequest(Request)"/> member to save the Dicom file.
    /// <code>
    /// using System;
    /// using System.Windows.Forms;
    /// using Meltavex.Common.DicomData;
    /// using Meltavex.Pacs.DocumentServices;
    /// using Meltavex.Pacs.ComponentModel;
    ///
    /// public class Form1 : Form
    /// {
    ///     private SaveDicomFileRequestProcessorService _saveService;
    ///
    ///     #region Constructor
    ///
    ///     public Form1()
    ///     {         
    ///         _saveService = new SaveDicomFileRequestProcessorService();
    ///     }
    ///     #endregion
    ///
    ///     #region protected Members
    ///
    ///     protected override void OnClick(EventArgs e)
    ///     {
    ///         DicomFileSaveRequest request = new DicomFileSaveRequest();
    ///         request.DicomFile = DicomFile.FromFile("some file path");
    ///         request.Completed += (sender, e) =>
    ///         {
    ///             // Use event args
    ///         };
    ///         _saveService.ExecuteRequest(request);
    ///
    ///         base.OnClick(e);
    ///     }
    ///     #endregion
    /// }
    /// </code>
    /// </example>
    /// <seealso cref="SaveDicomFile"/>
    public sealed class DicomFileSaveRequest : Request
    {
        /// <summary>
        /// All request state lives in this params object.
        /// </summary>
        private SaveDicomFileParams _p;

        /// <summary>
        /// Default constructor
        /// </summary>		
        public DicomFileSaveRequest()
            : base()
        {
            // The params are created here so the forwarding property never meets a null.
            _p = new SaveDicomFileParams();
        }
        /// <summary>
        /// Gets or sets a value indicating the <see cref="Common.DicomData.DicomFile"/> that you want to save.
        /// </summary>
        public DicomFile DicomFile
        {
            // The file to write, passed through to the save service.
            get { return _p.DicomFile; }
            set { _p.DicomFile = value; }
        }


        /// <summary>
        /// Gets the parameters for the request to the service.
        /// </summary>
        /// <value>An instance of the <see cref="SaveDicomFileParams"/> class.</value>
        public override object ExecutableParameters
        {
            // The same params instance is returned on every call.
            get { return _p; }
        }
    }
}
