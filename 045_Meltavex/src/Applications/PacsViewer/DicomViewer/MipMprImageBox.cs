namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    using Meltavex.Pacs.ViewerDependencies;
    using Meltavex.Pacs.HangingProtocol;    
    using Meltavex.Common.DicomData;
    using Meltavex.Common.ComponentModel;
    using Meltavex.Pacs.ViewerCore;
    using Meltavex.Pacs.Documents;
    using Meltavex.Pacs.ViewerDicomImaging;

    using Meltavex.Applications.PacsViewer.AdvancedImaging;
    using Meltavex.Applications.PacsViewer.AppCore.Options;
    using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;

    /// <summary>
    /// Parent class for MIP/MPR imageboxes.
    /// </summary>
    abstract class MipMprImageBox : ImageBoxControl, IWindowLevel, IImageOrientation
    {
        #region Events

        /// <summary>
        /// Event that is raised when the user has requested that 
        /// the currently displayed MIP/MPR slice be saved into the parent series. 
        /// </summary>
        public event EventHandler<ImageCapturedEventArgs> ImageCaptured;

        #endregion

        #region Members

        /// <summary>
        /// A pacs viewer application preferences object
        /// </summary>
        private MprPreferences _preferences;

        /// <summary>
        /// display surface created by the display surface plug-in factory
        /// </summary>
        private ImageBoxDisplaySurface _displaySurface;

        #endregion

        #region Abstract Properties

        /// <summary>
        /// Level
        /// </summary>
        public abstract int Level { get; set; }

        /// <summary>
        /// Window
        /// </summary>
        public abstract int Window { get; set; }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Invert window and level
        /// </summary>
        public abstract void InvertWindowLevel();

        /// <summary>
        /// Set Window and Level
        /// </summary>
        /// <param name="window"></param>
        /// <param name="level"></param>
        /// <param name="applyToAll"></param>
        public abstract void SetWindowAndLevel(int window, int level, bool applyToAll);

        /// <summary>
        /// Flip image horizontal
        /// </summary>
        public abstract void FlipImageHorizontal();

        /// <summary>
        /// Flip image vertical
        /// </summary>
        public abstract void FlipImageVertical();
       
        /// <summary>
        /// Rotate image
        /// </summary>
        public abstract void RotateImageClockwise();

        /// <summary>
        /// Rotate image
        /// </summary>
        public abstract void RotateImageCounterClockwise();
        #endregion

        #region Public Properties

        /// <summary>
        /// Preferences applied by the derived MIP/MPR views; null until a caller sets them.
        /// </summary>
        public virtual MprPreferences Preferences
        {
            get
            {
                return _preferences;
            }
            set
            {
                _preferences = value;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Constructor
        /// </summary>
        public MipMprImageBox() : base()
        {
            // The ImageBoxControl supports display surface extensibility.
            this._displaySurface = ((IPlugInFactory<ImageBoxDisplaySurface>)ImageBoxControl.DisplaySurfaceFactoryService.GetPlugInFactory(new Guid("{02934D4D-E42F-4FEB-91C6-E66CD6F60D2A}"))).CreateInstance();
        }

        protected override void OnDisplaySetChanged(DisplaySetDocumentViewModel newView)
        {
            base.OnDisplaySetChanged(newView);
            // A fixed string is shown when there is no display set, otherwise the series
            // description.
            this.Text = (newView == null) ? Strings.R_MipMprImageBox0001 : string.Format(Strings.R_MipMprImageBox0002, newView.DocumentData.SeriesDescription);
        }

        /// <summary>
        /// Called when the image box is captured - the image box can be initiated capture from a user click of the "save as new series" toolbar button.
        /// </summary>
        protected virtual void OnImageCaptured(byte[] dicomImage)
        {
            // With no subscribers the captured bytes are never parsed.
            if (ImageCaptured != null)
            {
                // Send a document to the document created notification.  The application will receive that
                // and act according to the current behavior option for that situation.
                ImageDicomFileDocumentViewModel documentViewModel = new ImageDicomFileDocumentViewModel(new ImageDicomFileDocument(DicomFile.FromStream(new MemoryStream(dicomImage))));
                // The patient group and institution are copied from the parent series, so the new
                // image belongs with it.
                documentViewModel.SetString(ImageDicomFileDocumentViewModel.Tag.NR_PATIENT_GROUP, this.DisplaySetDocument.Parent.Model.DocumentData.Patient.PatientGroup);
                documentViewModel.SetString(ImageDicomFileDocumentViewModel.Tag.INSTITUTION_NAME, this.DisplaySetDocument.Parent.Model.DocumentData.InstitutionName);
                ImageCapturedEventArgs args = new ImageCapturedEventArgs(documentViewModel);
                ImageCaptured(this, args);

                // The handler decides who owns the document: when it sets DisposeImage it keeps no
                // reference, and the document is disposed here.
                if (args.DisposeImage)
                {
                    documentViewModel.Dispose();
                }
            }
        }

        /// <summary>
        /// True while the image box is being captured (between OnBeginCapture and OnEndCapture).
        /// </summary>
        public bool IsBusy { get; protected set; }

        /// <summary>
        /// Called when the image box is about to be captured - the image box can be initiated capture from a user click of the "save as new series" toolbar button.
        /// </summary>
        protected virtual void OnBeginCapture()
        {
        }

        /// <summary>
        /// Called when the image box is finished being captured - the image box can be initiated capture from a user click of the "save as new series" toolbar button.
        /// </summary>
        protected virtual void OnEndCapture()
        {
        }
        #endregion
    }
}
