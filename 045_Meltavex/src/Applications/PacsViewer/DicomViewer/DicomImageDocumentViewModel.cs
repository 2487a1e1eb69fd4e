using System;
using System.IO;
using System.Text;
using MeltavexIODs = Meltavex.Pacs.Documents;
using DicomTags = Meltavex.Pacs.ViewerDicomImaging.ImageDicomFileDocumentViewModel.Tag;
using Meltavex.Dicom;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;
using AnnotationReferencesProvider = Meltavex.Pacs.ViewerDicomImaging.AnnotationReferencesProvider;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.Interfaces;
using System.Collections.Generic;
using Meltavex.Instrumentation;
using Meltavex.PACS.Services;
using Meltavex.Pacs;
using Meltavex.Common.ComponentModel;
using Meltavex.Applications.PacsViewer.DicomViewer.Loaders;
using Meltavex.Applications.PacsViewer.DicomViewer.Views;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Libraries;
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.Documents.Interfaces;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.PacsViewer;
using Microsoft.Practices.Unity;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using DicomImageView = Meltavex.Pacs.ViewerDicomImaging.DicomImageView;

    public class DicomImageDocumentViewModel : ImageDocumentViewModel, Interfaces.ICineable
    {
        #region Data Members
        #region Protected Members
        private int _activeFrame;
        private int _activeRadius;
        private List<DicomViewLoader> _viewLoaders;
        private SlabBuilder _slabBuilder;

        List<IDicomImageView> _frameViews = new List<IDicomImageView>();
        #endregion
        #endregion

        #region Construction & Destruction        
        /// <summary>
        /// Initializes a new instance of the DicomImageDocumentViewModel class.
        /// </summary>
        protected DicomImageDocumentViewModel() {} // Used for mocking
        
        /// <summary>
        /// Initializes a new instance of the DicomImageDocumentViewModel class.
        /// </summary>
        /// <param name="docData">Database information required by the model.</param>
        public DicomImageDocumentViewModel(DicomFileDocumentData docData) : base(docData) {}

        /// <summary>
        /// Initializes a new instance of the DicomImageDocumentViewModel class.
        /// </summary>
        /// <param name="series">The series that contains this object.</param>
        /// <param name="row">Database information required by the model.</param>
        public DicomImageDocumentViewModel(DisplaySetDocumentViewModel series, DatasetsSeriesInfo row) : base(series, row, false) {}

        public DicomImageDocumentViewModel(DisplaySetDocumentViewModel series, DatasetsSeriesInfo row, bool cached):base(series,row,cached){}

        /// <summary>
        /// Initializes a new instance of the DicomImageDocumentViewModel class.
        /// </summary>
        /// <param name="series">The series that contains this object.</param>
        /// <param name="source">Source object that contains the display settings.</param>
        public  DicomImageDocumentViewModel(DisplaySetDocumentViewModel series, DicomImageDocumentViewModel source) : base(series, source.DocumentData.Clone())
        {
            // Make sure the source document hasn't been locked.
            if (source.ImageView.DicomImage.Model.DicomFile.IsLocked)
            {
                throw new System.Exception(Strings.ImageDocument0010);
            }

            try
            {
                // Copy over the DicomImage
                // We use the same one so Fusion will work
                _dicomImage = source._dicomImage;

                // Views are only created when the source already had frame views, so a source that
                // is not loaded yields a copy that is not loaded either.
                InitImage(source.ImageView.DicomImage, (source._frameViews.Count > 0));
                this.LoadLabels();

                // Update the source for spline calculations
                if (Parent.DocumentData.IsKeyImages)
                {
                    ImageView.SaveViewSettings(source.ImageView.SourceRect);
                }
                else
                {
                    ImageView.CopyZoomFromView(source.ImageView);
                }
                State = DocumentState.Loaded;
            }
            catch (System.Exception ex)
            {
                State = DocumentState.Error;
                throw new System.ApplicationException(Strings.ImageDocument0001, ex);
            }
        }

        /// <summary>
        /// Initializes a new instance of the DicomImageDocumentViewModel class.
        /// </summary>
        /// <param name="src">The image whose source data will be used to initialize this one.</param>
        public DicomImageDocumentViewModel(DicomImageDocumentViewModel src) : base(src)
        {
            // Make sure the source document hasn't been locked.
            if (src.ImageView.DicomImage.Model.DicomFile.IsLocked)
            {
                throw new System.Exception(Strings.ImageDocument0010);
            }

            try
            {
                // Copy over the DicomImage
                // We use the same one so Fusion will work
                _dicomImage = src._dicomImage;

                InitImage(src.ImageView.DicomImage, (src._frameViews.Count > 0));

                this.LoadLabels();

                // Update the source for spline calculations
                if (src.Parent != null && src.Parent.DocumentData.IsKeyImages)
                {
                    ImageView.SaveViewSettings(src.ImageView.SourceRect);
                }
                else
                {
                    ImageView.CopyZoomFromView(src.ImageView);
                }

                State = DocumentState.Loaded;
            }
            catch (System.Exception ex)
            {
                State = DocumentState.Error;
                throw new System.ApplicationException(Strings.ImageDocument0001, ex);
            }
        }

        public DicomImageDocumentViewModel(DisplaySetDocumentViewModel series, ImageDicomFileDocumentViewModel image)
            : base(image.Model.DicomFile)
        {
            // Parent must be set before InitImage, which reads Parent.Parent for the orientation
            // and annotation managers.
            Parent = series;
            this._dicomImage = image;

            try
            {
                AnnotationReferencesProvider = series.AnnotationReferencesProvider;
                InitImage(image, true);
                LoadLabels();
            }
            catch (System.Exception ex)
            {
                State = DocumentState.Error;
                throw new System.ApplicationException(Strings.ImageDocument0002, ex);
            }
        }
        #endregion

        #region DocumentViewModel Members
        public override void ClearAnnotationInProgress()
        {
            if (_frameViews.Count > 0)
            {
                foreach (IDicomImageView frameView in _frameViews)
                {
                    if (frameView.DicomImage != null)
                    {
                        frameView.DicomImage.ClearAnnotationInProgress();
                    }
                }
            }
        }
        public override void FinishAnnotationInProgress()
        {
            if (_frameViews.Count > 0)
            {
                foreach (IDicomImageView frameView in _frameViews)
                {
                    frameView.SetAnnotationInProgressAsCompleted();
                }
            }
        }

        /// <summary>
        /// Loads the studyInfo from a file on disk transferred in chunks from a file response from the server.
        /// </summary>
        public override void LoadOld()
        {
            if (this.LoadCanceled) return;

            lock (_imageViewLock)
            {
                // First load: the buffer is read and parsed. Later loads reuse the existing
                // DicomImage and only reload it.
                if (this._dicomImage == null)
                {
                    this.ReadIntoMemory();
                    this.Parse();
                }
                else
                {
                    // We must call Reload first in order for spatial fusion to work
                    this._dicomImage.Reload();

                    // Must be done after reload so the references will be loaded
                    this.UpdateStudySpineLabelReferences(this._dicomImage);

                    // Update annotations with any references that were just loaded.
                    if (this.Parent.DocumentData.IsKeyImages == false && this.ImageView != null)
                    {
                        this.ImageView.UpdateAnnotationReferences();
                    }

                    // Update the ImageView frame text after we reload
                    DicomImageView.RedrawAllViews();
                    foreach (IDicomImageView frameView in _frameViews)
                    {
                        frameView.Reset();
                    }

                    // XA and CR images get their automatic filter again after every reload,
                    // because a reload brings back the unfiltered pixels.
                    if (Parent.DocumentData.Modality == "XA" && Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.AutoSharpenXAs)
                    {
                        Sharpen();
                    }

                    if (Parent.DocumentData.Modality == "CR" && Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.AutoLocalContrastEnhanceCRs)
                    {
                        LocalContrastEnhancement();
                    }

                    UpdateImageInfoLabel(false);

                    // Loading is probably the result of a graphics reset so inform all that a reset has occurred
                    OnDocumentChanged();

                    // We just loaded it so it cannot be in a changed state
                    IsDirty = false;
                }
            }
        }

        public override void Reload()
        {
            base.Reload();

            // Must be done after reload so the references will be loaded.
            // We don't use the internal _dicomImage because Reload does a local copy for
            // the 'temporary' image so we must make sure we update that copy.
            UpdateStudySpineLabelReferences(this.ImageView.DicomImage);

            // Update annotations with any references that were just loaded.
            if (this.Parent.DocumentData.IsKeyImages == false && this.ImageView != null)
            {
                this.ImageView.UpdateAnnotationReferences();
            }

            // Update the ImageView frame text after we reload
            DicomImageView.RedrawAllViews();
            foreach (IDicomImageView frameView in _frameViews)
            {
                frameView.Reset();
            }

            if (Parent.DocumentData.Modality == "XA" && Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.AutoSharpenXAs)
            {
                Sharpen();
            }

            if (Parent.DocumentData.Modality == "CR" && Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.AutoLocalContrastEnhanceCRs)
            {
                LocalContrastEnhancement();
            }

            UpdateImageInfoLabel(false);

            // Loading is probably the result of a graphics reset so inform all that a reset has occurred
            OnDocumentChanged();

            // We just loaded it so it cannot be in a changed state
            IsDirty = false;

        }
        /// <summary>
        /// Releases the unmanaged resources used by the DicomImageDocumentViewModel class, and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Loading is cancelled first so that no loader touches views while they are being
                // disposed.
                this.CancelLoading();

                // These must be disposed before the DicomImage
                DisposeViews();

                // The handler is removed before disposal so that a late thickness change cannot
                // rebuild views on a disposed document.
                if (_slabBuilder != null)
                {
                    _slabBuilder.SlabThicknessChanged -= OnSlabThicknessChanged;
                    _slabBuilder.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void DisposeViews()
        {
            // The views are copied and the list is cleared inside the lock, so ImageView and the
            // unload code never see a view that is being disposed.
            lock (_imageViewLock)
            {
                IDicomImageView[] views = new IDicomImageView[_frameViews.Count];
                _frameViews.CopyTo(views);
                _frameViews.Clear();
                if (_viewLoaders != null)
                {
                    // Cached loaders hold references to the old views, so they are dropped and
                    // GetFramesToLoad rebuilds them.
                    _viewLoaders.Clear();
                    _viewLoaders = null;
                }
                if (views.Length > 0)
                {
                    foreach (IDicomImageView view in views)
                    {
                        view.DicomImage.AnnotationManager.AnnotationsChanged -= OnAnnotationsChanged;
                        view.DicomImage.OrientationManager.OrientationsChanged -= OnOrientationChanged;
                        view.DicomImage.Changed -= this.OnImageChanged;
                        view.Reload -= this.OnImageReload;
                        ((IDisposable)view).Dispose();
                    }
                    _frameViews.Clear();
                }
            }
        }
        protected override void SaveData()
        {
            // Only edited images are written back; the permission check then runs again at save
            // time.
            if (IsDirty == false) { return; }

            // Double-check the user has permission to modify the image.
            if (!Meltavex.Pacs.PacsViewer.App.Instance.IsAuthorized(NovaPacsPermission.ImageDocumentModifyData))
            {
                return;
            }

            // Don't save it if it didn't load
            if (this._dicomImage.Model.State != DocumentState.Error)
            {
                // Key-image and teaching-file copies take on the identity of the study and series
                // they are saved into, in place of the source image's identity.
                if (Parent.DocumentData.IsKeyImages || Parent.Parent.Model.DocumentData.IsTeachingFile)
                {
                    this._dicomImage.SetString(DicomTags.PatientID, Parent.Parent.Model.DocumentData.Patient.ID);
                    this._dicomImage.SetString(DicomTags.PatientName, string.Format(Strings.ImageDocument0004, Parent.Parent.Model.DocumentData.Patient.LastName, Parent.Parent.Model.DocumentData.Patient.FirstName));
                    this._dicomImage.SetString(DicomTags.StudyID, Parent.Parent.Model.DocumentData.StudyID);
                    this._dicomImage.SetString(DicomTags.StudyInstanceUID, Parent.Parent.Model.DocumentData.StudyInstanceUID);
                    this._dicomImage.SetString(DicomTags.AccessionNumber, Parent.Parent.Model.DocumentData.AccessionNumber);
                    this._dicomImage.SetString(DicomTags.StudyDescription, Parent.Parent.Model.DocumentData.StudyDescription);
                    this._dicomImage.SetInteger(DicomTags.MeltavexIsTeachingFile, Parent.Parent.Model.DocumentData.IsTeachingFile ? 1 : 0);

                    this._dicomImage.SetString(DicomTags.SeriesDescription, Parent.DocumentData.SeriesDescription);
                    this._dicomImage.SetString(DicomTags.SeriesInstanceUID, Parent.InstanceUID);
                    this._dicomImage.SetString(DicomTags.SeriesNumber, Parent.DocumentData.SeriesNumber.ToString());

                    this._dicomImage.SetInteger(DicomTags.MeltavexKeyObjectFlag, Parent.DocumentData.IsKeyImages ? 1 : 0);
                    this._dicomImage.SetInteger(DicomTags.InstanceNumber, this.DocumentData.InstanceNumber);

                    // EchoNumbers is taken out of copies placed in key-image or teaching-file
                    // series.
                    this._dicomImage.Remove(DicomTags.EchoNumbers);

                    // Save the colormap.
                    if (!String.IsNullOrWhiteSpace(this.ImageView.ColorMapName))
                    {
                        this._dicomImage.Model.GetIOD<NRVOILUTModuleIOD>().MeltavexColorMapName = this.ImageView.ColorMapName;
                    }

                    // Save the spline information.  This is primarily used to pre-render
                    // XA runs.
                    ImageView.SaveViewSettings(ImageView.SourceRect);
                }

                // An image with no cache path gets one built from the patient group, patient ID
                // and study UID, then modality, series UID and instance number.
                if (this._dicomImage.Model.CachedFilePath == null || this._dicomImage.Model.CachedFilePath == "")
                {
                    string folder = DicomFileSystem.Instance.CreateCacheFolderName(Parent.Parent.Model.DocumentData.Patient.PatientGroup, Parent.Parent.Model.DocumentData.Patient.ID, Parent.Parent.Model.DocumentData.StudyInstanceUID);
                    this._dicomImage.Model.CachedFilePath = Path.Combine(folder, DicomFileSystem.Instance.CreateFileName(Parent.DocumentData.Modality, Parent.InstanceUID, DocumentData.InstanceNumber));
                }

                // The study's own data source gets a new DicomFile built from the model's file;
                // without one, the image saves through its default path.
                if(Parent.Parent.Model.DocumentData.Datasource != null)
                {
                    // Save with correct datasource
                    Parent.Parent.Model.DocumentData.Datasource.PatientData.SaveImageFile(Parent.Parent.Model.DocumentData.Patient.PatientGroup,
                        Parent.Parent.Model.DocumentData.Patient.ID, Parent.Parent.Model.DocumentData.StudyInstanceUID, Parent.DocumentData.Modality,
                        Parent.InstanceUID, DocumentData.InstanceNumber,
                        new Meltavex.Libraries.Dicom.DicomFile(_dicomImage.Model.DicomFile, Meltavex.Dicom.RequiredTags.None, false, false)
                    );
                }
                else
                {
                    // Save with default datasource
                    this._dicomImage.Save();
                }
            }
        }
        #endregion

        #region IGraphicsBufferController Members
        public override void LoadDisplayData()
        {
            lock (_imageViewLock)
            {
                if (ImageView != null)
                {
                    ImageView.LoadDisplayData();
                }
            }
        }

        public void LoadViewData()
        {
            bool preRenderRequired = false;

            // The caching radius starts at half the frame count, so with the active frame in the
            // middle every frame falls inside the window; UnloadGraphics then shrinks it by one
            // per call.
            _activeRadius = _frameViews.Count / 2;

            foreach (IDicomImageView view in _frameViews)
            {
                // PreloadOK is checked for each frame, so frames that come after memory leaves the
                // Normal status are left for rendering at display time.
                if (PreloadOK())
                {
                    view.PreloadDisplayData();
                }
                else
                {
                    preRenderRequired = true;
                }
            }

            // We'll pre-render data when we display the image if resources aren't available.
            // For now just go ahead and log the fact that there weren't enough resources.
            if (preRenderRequired)
            {
                if (RenderingProviders.ProviderType == RenderingProviders.RendererType.GDIplus)
                {
                    Logging.Default.Verbose(String.Format("Unable to pre-load image data with GDI+.  Memory status: {0}", App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().CurrentMemoryStatus.ToString()));
                }
                else
                {
                    Logging.Default.Verbose(String.Format("Unable to pre-load image data with DirectX.  Video Memory status: {0}", DirectXConfiguration.VideoMemoryStatus.ToString()));
                }
            }
        }

        public override void Unload(bool thorough)
        {
            lock (_imageViewLock)
            {
                // Nothing is released while the document is not live or has no frames.
                if (_frameViews.Count == 0 || State != DocumentState.Loaded)
                {
                    // We don't want to call this when the document is loading, because
                    // it might be composing a picture tag at the time.
                    return;
                }

                foreach (IDicomImageView view in _frameViews)
                {
                    view.UnloadDisplayData();
                    if (thorough) { view.UnloadDicomImage(); }
                }
            }
        }

        public override void UnloadGraphics()
        {
            lock (_imageViewLock)
            {
                // There's no data
                if (_frameViews.Count == 0 || State != DocumentState.Loaded)
                    return;

                // When the document is visible we want to keep more views loaded than when
                // the document is not visible (because the user may not be playing with it
                // as much).
                if (Visible)
                {
                    // Drecrease the size of the active caching radius every time we unload.  When we
                    // do load new data, we'll increase it again.
                    if (_activeRadius > 10)
                    {
                        _activeRadius--;
                    }

                    // True means [min, max] is the range to keep; false means it is the range to
                    // release.
                    bool dontUnload = true;

                    int min = _activeFrame - _activeRadius;
                    int max = _activeFrame + _activeRadius;

                    // We only try to adjust the unload range if there are images outside of it
                    if (min < 0 && max < _frameViews.Count)
                    {
                        // This is a cinemetric loop if it falls off the beginning it
                        // should come in at the end and vice versa.

                        int temp = min;
                        min = max;
                        max = _frameViews.Count + temp;
                        dontUnload = false;
                    }
                    else if (max >= _frameViews.Count && min > 0)
                    {
                        int temp = max;
                        max = min;
                        min = temp - _frameViews.Count;
                        dontUnload = false;
                    }

                    // The nice thing about this is that if min and max are negative the only views
                    // that will unload are ones that were incorrectly loaded.  If min and max are
                    // outside the bounds of the array, the same is true for those views.
                    if (min > max || min < 0 || max >= _frameViews.Count)
                    {
                        min = max = _activeFrame;
                    }

                    for (int i = 0; i < _frameViews.Count; i++)
                    {
                        if (_frameViews[i] is DirectXImageView view)
                        {
                            if (dontUnload)
                            {
                                if (i < min || i > max)
                                {
                                    view.DisposeTexture();
                                }
                            }
                            else
                            {
                                if (i > min && i < max)
                                {
                                    view.DisposeTexture();
                                }
                            }
                        }
                    }

                    return;
                }
                else // The data will get unloaded and reloaded very quickly because it is no longer visible.  Prepare for that by unloading everything.
                {
                    // Only DirectX views hold textures; other renderers' views are left untouched.
                    foreach (IDicomImageView view in _frameViews)
                    {
                        DirectXImageView internalView = view as DirectXImageView;
                        if (internalView != null)
                        {
                            internalView.DisposeTexture();
                        }
                    }
                }
            }
        }
        #endregion

        #region IOperatable Members
        public override void PerformOperation(Operation op, object data)
        {
            // If the image wasn't loaded, we do nothing since the ImageView is not set up
            // and it would cause the Horse's Ass to die--although I suppose the ImageView could
            // be set up during Load to a generic ImageView but what would that buy me?  I don't
            // think it would make sense to do anything with a yellow image of death.
            if (ImageView == null || _dicomImage.Model.LoadException != null)
            {
                OnLogRequest(new LogRequestEventArgs("DicomImageDocumentViewModel's ImageView property is null or there was a load exception.", LogLevel.Error, _dicomImage.Model.LoadException, null));
                return;
            }

            lock (_imageViewLock)
            {
                switch (op)
                {
                    case Operation.FLIP_VERTICAL:
                        _dicomImage.FlipAroundHorizontalAxis(true);
                        break;
                    case Operation.FLIP_HORIZONTAL:
                        _dicomImage.FlipAroundVerticalAxis(true);
                        break;
                    case Operation.ROTATE_RIGHT:
                        _dicomImage.RotateRight(true);
                        break;
                    case Operation.ROTATE_LEFT:
                        _dicomImage.RotateLeft(true);
                        break;
                    case Operation.TOGGLE_STRETCH:
                        _frameViews.ForEach(imageView => imageView.Stretch = !imageView.Stretch);
                        break;
                    case Operation.EQUALIZE_HISTOGRAM:
                        _frameViews.ForEach(imageView => imageView.EqualizeHistogram());
                        break;
                    case Operation.SET_WIN_LEVEL:
                        // Window and level can come from a WindowLevelInfo, another document or a
                        // view; any other type of data is ignored.
                        if (data is WindowLevelInfo)
                        {
                            _frameViews.ForEach(imageView => { imageView.WindowCenter = ((WindowLevelInfo)data).Level; imageView.WindowWidth = ((WindowLevelInfo)data).Window; });
                        }
                        else if (data is ImageDocumentViewModel)
                        {
                            _frameViews.ForEach(imageView => { imageView.WindowCenter = ((ImageDocumentViewModel)data).ImageView.WindowCenter; imageView.WindowWidth = ((ImageDocumentViewModel)data).ImageView.WindowWidth; });
                        }
                        else if (data is DicomImageView)
                        {
                            _frameViews.ForEach(imageView => { imageView.WindowCenter = ((DicomImageView)data).WindowCenter; imageView.WindowWidth = ((DicomImageView)data).WindowWidth; });
                        }
                        break;
                    case Operation.TOGGLE_INVERTED:
                        _frameViews.ForEach(imageView => imageView.Inverted = !imageView.Inverted);
                        break;
                    case Operation.SUBTRACT:
                        // Subtracting another document is allowed only for single-frame images;
                        // multi-frame images use SubtractMultiFrame.
                        if (ImageView.DicomImage.Model.GetIOD<MultiFrameModuleIOD>().NumberOfFrames > 1)
                        {
                            throw new InvalidOperationException(Strings.R_DicomImageDocument0001);
                        }
                        else
                        {
                            // Subtracting an image from itself is skipped.
                            if (data != null && (ImageDocumentViewModel)data != this)
                            {
                                _frameViews.ForEach(imageView => imageView.Subtract(((ImageDocumentViewModel)data).ImageView));
                            }
                        }
                        break;
                    case Operation.MAXIMUM:
                        // The type test is on List<DicomImageView>, while the cast is to
                        // List<IDicomImageView>.
                        if (data != null && data is List<DicomImageView>)
                        {
                            _frameViews.ForEach(imageView => imageView.Maximum((List<IDicomImageView>)data));
                        }
                        break;
                    case Operation.MINIMUM:
                        if (data != null && data is List<DicomImageView>)
                        {
                            _frameViews.ForEach(imageView => imageView.Minimum((List<IDicomImageView>)data));
                        }
                        break;
                    case Operation.COLORIZE:
                        _frameViews.ForEach(imageView => imageView.ColorMapName = (string)data);
                        break;
                    case Operation.SET_ZOOM_LEVEL:
                        // The zoom type, level and centre are all copied from the active view of
                        // the given document.
                        if (data != null)
                        {
                            _frameViews.ForEach(imageView => imageView.SetZoom(((ImageDocumentViewModel)data).ImageView.ZoomType, ((ImageDocumentViewModel)data).ImageView.ZoomLevel, ((ImageDocumentViewModel)data).ImageView.ZoomCenter));
                        }
                        break;
                    case Operation.SET_ZOOM_TOFIT:
                        _frameViews.ForEach(imageView => imageView.SetZoom(Meltavex.Dicom.ZoomType.ToFit, imageView.ZoomLevel, imageView.ZoomCenter));
                        break;
                    case Operation.SET_ZOOM_TOFILL:
                        _frameViews.ForEach(imageView => imageView.SetZoom(Meltavex.Dicom.ZoomType.ToFill, imageView.ZoomLevel, imageView.ZoomCenter));
                        break;
                }
            }
        }

        #endregion

        #region ICineable Members

        public int ActiveFrame
        {
            get { return _activeFrame; }
        }
        #endregion

        #region IImageDocument Members
        public override ISlabController SlabController
        {
            get
            {
                return _slabBuilder;
            }
        }

        public override IDicomImageView ImageView
        {
            get
            {
                // ActiveFrame can be at or past the end when no views were built, for instance
                // after a load exception, and then the result is null.
                if (ActiveFrame < _frameViews.Count)
                {
                    return _frameViews[ActiveFrame];
                }
                // This occurs if there is a load exception
                return null;
            }
        }

        public override IDicomImageView RepresentativeView
        {
            get
            {
                int frame = 0;
                if (_dicomImage.Model.LoadException == null)
                {
                    // RepresentativeFrameNumber is 1-based, so it is turned into a list index
                    // here; it stays 0 when the tag is absent or the image failed to load.
                    _dicomImage.GetInteger(DicomTags.RepresentativeFrameNumber, ref frame);
                    // A value above the frame count is not decremented, so it falls through to the
                    // fallback to frame 0 below unless the view list is longer.
                    if (_dicomImage.Model.GetIOD<MultiFrameModuleIOD>().NumberOfFrames >= frame)
                    {
                        frame--;
                        if (frame < 0)
                        {
                            frame = 0;
                        }
                    }
                }

                // Slab views can outnumber or fall short of the file's frames, so the index is
                // checked against the views actually built.
                if (frame < _frameViews.Count)
                {
                    return _frameViews[frame];
                }
                else if (_frameViews.Count >= 1)
                {
                    return _frameViews[0];
                }
                else
                {
                    return null;
                }
            }
        }

        public override void Smooth()
        {
            foreach (IDicomImageView imageView in _frameViews)
            {
                // All frames will be smoothed
                imageView.Smooth();
            }
            UpdateImageInfoLabel();
        }

        public override void Sharpen()
        {
            foreach (IDicomImageView imageView in _frameViews)
            {
                // All frames will sharpened
                imageView.Sharpen();
            }
            UpdateImageInfoLabel();
        }

        public override void LocalContrastEnhancement()
        {
            foreach (IDicomImageView imageView in _frameViews)
            {
                // All frames will enhanced
                imageView.LocalContrastEnhancement();
            }
            UpdateImageInfoLabel();
        }
        #endregion

        private void OnSlabThicknessChanged()
        {
            // Nothing changes unless the builder can produce slabs; otherwise the existing views
            // stay as they are.
            if (_slabBuilder.CanCreateSlabs)
            {
                lock (_imageViewLock)
                {
                    // Dispose old views
                    foreach (IDicomImageView view in _frameViews)
                    {
                        view.Reload -= this.OnImageReload;
                        ((IDisposable)view).Dispose();
                    }
                    _frameViews.Clear();

                    // Create new views
                    _frameViews.AddRange(_slabBuilder.BuildSlabFrames(CreateView));

                    // Initialize new views
                    foreach (IDicomImageView view in _frameViews)
                    {
                        InitFrame(view, _dicomImage);
                    }

                    // OnFramesChanged sets the active frame back to 0 and drops the cached
                    // loaders, because indexes into the old view list are no longer valid.
                    OnFramesChanged();
                }

                // Notify changed
                base.OnDocumentChanged();
            }
        }

        protected override void InitImage(ImageDicomFileDocumentViewModel image, bool createView)
        {
            if (createView)
            {
                if (_frameViews.Count > 0)
                {
                    DisposeViews();
                }
            }
            // A new SlabBuilder is created on every InitImage and the earlier one is not
            // unsubscribed here, so each call adds one more SlabThicknessChanged handler.
            _slabBuilder = new SlabBuilder(image);
            _slabBuilder.SlabThicknessChanged += OnSlabThicknessChanged;

            image.OrientationManager = Parent.Parent.OrientationManager;
            image.AnnotationManager = Parent.Parent.AnnotationManager;
            // These subscriptions are removed per view in DisposeViews, through view.DicomImage;
            // they are not removed from the image itself.
            image.AnnotationManager.AnnotationsChanged += this.OnAnnotationsChanged;
            image.OrientationManager.OrientationsChanged += this.OnOrientationChanged;

            // We listen to when it's changed externally so we can reload.  We're not
            // listening to when it's locked internally because if someone changes
            // the annotations changed handler to look for locks, it cause an
            // infinite loop, and boy howdy would that suck.
            image.Changed += this.OnImageChanged;

            // We have to do this after the image has been parsed first or it will smack
            // down the RepresentativeFrame.  Also we get new instances of the image data
            // when it changes so we should update it then.
            if (image.Model.LoadException == null && image.Model.GetIOD<MultiFrameModuleIOD>().NumberOfFrames > 0)
            {
                #region Composite Images
                if (_slabBuilder.CanCreateSlabs)
                {
                    lock (_imageViewLock)
                    {
                        _frameViews.AddRange(_slabBuilder.BuildSlabFrames(CreateView));
                    }
                }
                else
                {
                    #region Individual Frames
                    for (int i = 0; i < image.Model.GetIOD<MultiFrameModuleIOD>().NumberOfFrames; i++)
                    {
                        CreateFrame(image, i, createView);
                    }
                    #endregion
                }
                #endregion
            }
            else
            {
                CreateFrame(image, 0, createView);
            }

            foreach (IDicomImageView imageView in _frameViews)
            {
                InitFrame(imageView, image);
            }

            // The caching radius restarts at half the new frame count whenever views are rebuilt.
            _activeRadius = _frameViews.Count / 2;
        }

        private void CreateFrame(ImageDicomFileDocumentViewModel image, int frameNumber, bool createView)
        {
            DicomImageView imageView = null;
            // This occurs if it's a serious piece of crap file
            if (image == null)
            {
                throw new System.ArgumentNullException(Strings.R_ImageDocument0021);
            }
            // This happens in the reload code
            if (createView)
            {
                imageView = image.CreateView(CreateView, frameNumber, false);
                lock (_imageViewLock)
                {
                    _frameViews.Add(imageView);
                }
            }
        }

        private void InitFrame(IDicomImageView imageView, ImageDicomFileDocumentViewModel image)
        {
            if (this.Parent != null && this.Parent.Parent != null)
            {
                imageView.FindingsProvider = this.Parent.Parent;
            }
            imageView.SettingsProvider = this;

            imageView.AnnotationReferencesProvider = this.AnnotationReferencesProvider;
            imageView.Reload += this.OnImageReload;

            if (imageView.DicomImage.LoadException == null)
            {
                // Don't update annotations for key images.
                if (this.Parent.DocumentData.IsKeyImages == false)
                {
                    imageView.UpdateAnnotationReferences();
                }

                UpdateStudySpineLabelReferences(image);
            }
        }

        /// <summary>
        /// Update the annotation info text with the relevant details about this image
        /// </summary>
        /// <param name="fireEvent"></param>
        protected override void UpdateImageInfoLabel(bool fireEvent)
        {
            var old = _infoLabel.Text;
            var infoLabelBase = Strings.R_ImageDocument0012;

            var imageInfoLabelText = new StringBuilder();
            imageInfoLabelText.Append(infoLabelBase);
            var doneFirstEntry = true;

            // Both ImageView and Parent.Parent must be set here; the label lists only the states
            // that apply, joined after the base text.
            var isManuallyCalibrated = IsImageManuallyCalibrated(ImageView.DicomImage.HasRegionalCalibration, ImageView.DicomImage.HasBeenCalibrated);
            AppendInfo(imageInfoLabelText, ref doneFirstEntry, (_dicomImage.CompressionRatio > 1.0f), string.Format(Strings.R_ImageDocument0009, _dicomImage.CompressionRatio.ToString("F1")));
            AppendInfo(imageInfoLabelText, ref doneFirstEntry, isManuallyCalibrated,                  Strings.R_ImageDocument0014);
            AppendInfo(imageInfoLabelText, ref doneFirstEntry, Parent.Parent.IsReviewed,              Strings.R_ImageDocument0015);
            AppendInfo(imageInfoLabelText, ref doneFirstEntry, ImageView.Equalized,                   Strings.R_ImageDocument0016);
            AppendInfo(imageInfoLabelText, ref doneFirstEntry, ImageView.Smoothed,                    Strings.R_ImageDocument0017);
            AppendInfo(imageInfoLabelText, ref doneFirstEntry, ImageView.Sharpened,                   Strings.R_ImageDocument0018);
            AppendInfo(imageInfoLabelText, ref doneFirstEntry, ImageView.LocalContrastEnhanced,       "contrast enhanced");
            AppendInfo(imageInfoLabelText, ref doneFirstEntry, _dicomImage.PaletteColor,              Strings.R_ImageDocument0019);

            // Only add the text if we added to it instead of leaving it its base value
            if (imageInfoLabelText.ToString().Length > infoLabelBase.Length)
            {
                _infoLabel.Text = imageInfoLabelText.ToString().Trim();
            }
            else
            {
                _infoLabel.Text = "";
            }

            // The document-changed event fires only when the label text actually changed.
            if (fireEvent && _infoLabel.Text != old)
            {
                OnDocumentChanged();
            }
        }

        public override bool Parse()
        {
            try
            {
                try
                {
                    // The buffer is read-only and publicly visible, and the parsed file is kept
                    // only after a full parse, so a partly parsed file is never used for display.
                    Meltavex.Common.DicomData.DicomFile file = Meltavex.Common.DicomData.DicomFile.FromStream(new MemoryStream(Buffer, 0, Buffer.Length, false, true));
                    // We can't actually set this until it loads.  We don't want to be using a partially loaded document for graphics stuff.
                    // keep in mind WindowLevelInfo is actually INITTED here which is important because auto window leveling looks at the
                    // ColorImage property in WindowLevelInfo.
                    _dicomImage = new ImageDicomFileDocumentViewModel(new ImageDicomFileDocument(file));
                }
                catch (System.Exception)
                {
                    // We really want the ImageView to be composed, however it isn't always
                    // set so if there was a load exception we need to just compose it
                    if (_dicomImage == null)
                    {
                        _dicomImage = new ImageDicomFileDocumentViewModel(this);
                    }
                    // Eat it up because if there's a load exception we have nothing to do with it
                    // and the PacsDocument system will alert the user.
                }

                InitImage(_dicomImage, true);
                LoadLabels();

                State = DocumentState.Loaded;
            }
            finally
            {
                // The raw buffer is always let go after parsing, whether parsing succeeds or
                // fails.
                Buffer = null;
            }

            return false; // Parse is never called outside the class
        }
        #region Public interface for multi-frame Studys

        public event Action FramesChanged;

        public void SetFrame(int frame)
        {
            lock (_imageViewLock)
            {
                // The bound is the file's frame count, not the number of views, which differ when
                // slabs are built; ImageView checks the index again.
                if (frame < 0 || frame >= _dicomImage.NumFrames)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format(Strings.R_DicomImageDocument0002, _dicomImage.NumFrames));
                }
                _activeFrame = frame;
                UpdateUserAssignedLabels();
            }
        }
        public override int NumFrames
        {
            get { return _frameViews.Count; }
        }
        public int CurrentFrame
        {
            get { return _activeFrame; }
        }
        
        public List<DicomViewLoader> GetFramesToLoad()
        {
            // Loaders are built once per view set and kept until the frames change or are
            // disposed.
            if (_viewLoaders == null)
            {
                _viewLoaders = new List<DicomViewLoader>();
                for (int i = 0; i < _frameViews.Count; i++)
                {
                    _viewLoaders.Add(new DicomViewLoader(_frameViews[i], i));
                }
            }
            return _viewLoaders;
        }

        private void OnFramesChanged()
        {
            // Reset to the first frame
            _activeFrame = 0;

            // Clear the cached loaders so they'll be re-created and loaded
            if (_viewLoaders != null)
            {
                _viewLoaders.Clear();
                _viewLoaders = null;
            }

            // Send off notification
            if (FramesChanged != null)
            {
                FramesChanged();
            }
        }
        #endregion

        #region Utility Functions

        /// <summary>
        /// Creates a copy of this image, with the same window, level, zoom and pan.
        /// </summary>
        /// <returns>A copy of this image.</returns>
        private DicomImageDocumentViewModel CreateCopy()
        {
            DicomImageDocumentViewModel image = new DicomImageDocumentViewModel(this.DocumentData.Clone());
            
            // We actually need to use the same data with spatial fusion.
            // This means we can't set the data after load.
            image._sourceImage = this;
            image.Parent = this.Parent;
            image.LoadOld();

            foreach (IDicomImageView view in image._frameViews)
            {
                view.WindowCenter = this.ImageView.WindowCenter;
                view.WindowWidth = this.ImageView.WindowWidth;
                view.SourceRect = this.ImageView.SourceRect;
                view.Stretch = this.ImageView.Stretch;
                view.Inverted = this.ImageView.Inverted;
                view.CopyZoomFromView(this.ImageView);
            }

            return image;
        }

        /// <summary>
        /// Determines whether there are enough resources to pre-load display data.
        /// </summary>
        private bool PreloadOK()
        {
            // Preloading needs a Normal memory status: system memory under GDI, video memory under
            // DirectX. Any other renderer never preloads.
            if (RenderingProviders.ProviderType == RenderingProviders.RendererType.GDIplus)
            {
                if (App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().CurrentMemoryStatus == MemoryMonitor.MemoryStatus.Normal)
                {
                    return true;
                }
            }
            else if (RenderingProviders.ProviderType == RenderingProviders.RendererType.DirectX && DirectXConfiguration.VideoMemoryStatus == MemoryMonitor.MemoryStatus.Normal)
            {
                return true;
            }
            return false;
        }

        #region Frame Subtraction

        /// <summary>
        /// Subtracts the active frame from all other frames.
        /// </summary>
        /// <param name="createCopy">If true, a coppy of the image is made, and the subtraction is done on the copy.  Otherwise the 
        /// subtraction is done inpace (and cannot be undone).</param>
        public void SubtractMultiFrame(bool createCopy)
        {
            // Only grayscale images with more than one frame are subtracted; color images get a
            // warning, and single-frame images return without one.
            if (this.NumFrames <= 1 || this._dicomImage.IsColorImage)
            {
                if (this._dicomImage.IsColorImage)
                {
                    App.Instance.ShowWarning(Parent.Parent.Model.DocumentData.Datasource, Strings.SeriesControl0002, this.GetContext());
                }
                return;
            }

            try
            {
                DicomImageDocumentViewModel image;

                if (createCopy)
                {
                    image = CreateCopy();
                    // A copy gets a new SOP Instance UID and the next instance number in the
                    // series, so it is stored as a new image.
                    image._dicomImage.SetString(DicomTags.SOPInstanceUID, Meltavex.Libraries.Dicom.DicomDataset.GenerateUID());
                    image.DocumentData.InstanceNumber = this.Parent.ImageCount + 1;
                }
                else
                {
                    image = this;
                }

                // The active frame is the mask: it is taken out of the list and then subtracted
                // from every other frame. Without a copy this cannot be undone.
                IDicomImageView activeView = image.ImageView;
                lock (_imageViewLock)
                {
                    // The frame removed is from image's list, but the lock taken is this
                    // document's.
                    image._frameViews.Remove(activeView);
                }

                image._frameViews.ForEach(imageView => imageView.Subtract(activeView));

                if (createCopy)
                {
                    this.Parent.AddImage(image, true, true);
                }
            }
            catch (Exception ex)
            {
                App.Instance.ShowError(Parent.Parent.Model.DocumentData.Datasource, Strings.SeriesControl0003, this.GetContext(), ex);
            }
        }

        #endregion

        #endregion

        private class FrameStream
        {
            public bool Retrieved;

            public FrameStream(int frame)
            {
                Frame = frame;
                Chunk = 1;
                Retrieved = false;
            }

            public int Frame { get; private set; }

            public int Chunk { get; set; }
        }
    }
}
