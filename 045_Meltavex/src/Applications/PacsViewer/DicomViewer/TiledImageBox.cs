/*
 * Shows the images of one display set as a grid of image display tiles, whose count and placement
 * come from a legacy hanging protocol and slot manager built in InitializeDataContext. Commands
 * arrive through PerformOperation and the navigation, window/level, orientation and calcium
 * scoring members, act mostly on DisplaySetDocument, and reach the tiles again through
 * RefreshSeriesInfo or AssignDocumentsToControls. Mouse drags on a tile pass through
 * OnDragOpBeginning, OnDragOpPerformed and OnDragOpEnded, which dispatch by drag mode to
 * annotation handlers, rapid scrolling or drag-and-drop of images. Shared state includes the
 * active tile, the rapid-scroll start and last indices, the kept ejection fraction annotation and
 * a timer that repeats the refresh. The last members derive series by subtraction, slope,
 * susceptibility or phase unwrapping, mostly by copying source images into single-frame instances
 * of a new series.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;


using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Applications.PacsViewer.Dialogs;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.Configuration;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Instrumentation;
using Meltavex.Libraries.Dicom;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.DocumentServices;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDicomImaging;
using Annotation = Meltavex.Pacs.ViewerDicomImaging.Annotation;
using AnnotationCalciumScore = Meltavex.Pacs.ViewerDicomImaging.AnnotationCalciumScore;
using CoronaryArtery = Meltavex.Pacs.ViewerDicomImaging.CoronaryArtery;
using StreamReader = System.IO.StreamReader;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.ViewerMessaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using IImageViewSettingsProvider = Meltavex.Pacs.ViewerDicomImaging.IImageViewSettingsProvider;



	/// <summary>
	/// Binds an ImageBox definition to a set of ImageControls. Displays images
	/// according to the spatial arrangement specified in the ImageBox definition. ImageBoxes
	/// can be arranged in a tiled window or floating window.
	/// </summary>
	class TiledImageBox : ImageBoxControl,
		IHangingProtocolParentControl, IWindowLevel, IImageOrientation, IMagnifiable, INavigable, ICalciumScoringController
	{
		/// <summary>
		/// Hanging protocol that owns the tiles and their slot layout. It is created in
		/// InitializeDataContext and set to null in DeinitializeDataContext, which is why
		/// OnSizeChanged, OnDisplaySetChanging and RefreshSeriesInfo test it before use.
		/// </summary>
		LegacyHangingProtocol _hp;
		/// <summary>
		/// Vertical drag distance summed over the move events of a rapid scroll in CompleteDragOp.
		/// It goes back to zero once it reaches the mouse scroll sensitivity and the tile steps to
		/// another image.
		/// </summary>
		int _accumulatedDragDelta;
		/// <summary>
		/// Tile that currently has focus. The ActiveChild setter keeps it in step with activation
		/// calls on the tiles, and the ActiveChild getter falls back to the first tile while it is
		/// null.
		/// </summary>
		ImageDisplayControl _activeChild;
		/// <summary>
		/// Anchor for range selection: SelectFromLastSelectedChild selects from here to the active
		/// image, and each selection method moves the anchor to the image it just handled.
		/// </summary>
		ImageDocumentViewModel _lastSelectedImageDoc;
		/// <summary>
		/// Set once StartCine has started playback on the tiles, so later ControlsFilled events do
		/// not start it again; OnDocumentChanged clears it when it runs on the UI thread.
		/// </summary>
		bool _cinesStarted;
        /// <summary>
        /// Result of the last SyncWithImage: true in single-slot mode, or when the page mode left
        /// FirstVisibleImageIdx unchanged, in which case the tiles are reassigned by hand at the
        /// end of that method.
        /// </summary>
        private bool _synchedImage;
        private ToolTip toolTip;
        private System.Windows.Forms.Timer refreshTimer;
        private IContainer components;
        private bool _magnifyMode;
        private ContextMenuStrip _imageContextMenu;
        private Modality _currentModality;
        private bool _allowChangesToLayoutSize;
        /// <summary>
        /// Environment.TickCount at the last refresh that OnDocumentChanged posted from another
        /// thread, kept as uint so the throttle check there can subtract across a wrap.
        /// </summary>
        private uint _docChangedTickCount;

        /// <summary>
        /// Upper bounds handed to FormatChooserDialog by ChooseItemLayout for its row and column
        /// pickers.
        /// </summary>
        private const uint DEFAULT_ITEMLAYOUT_MAX_ROWS = 6;
        private const uint DEFAULT_ITEMLAYOUT_MAX_COLUMNS = 8;

		/// <summary>
		/// Annotation returned by the last ejection fraction drag end. While it is a complete
		/// AnnotationEjectionFraction, later ejection fraction drags adjust its thresholds instead
		/// of starting a new annotation; EndActiveAnnotation releases it.
		/// </summary>
		Annotation _activeAnnotation;
		/// <summary>
		/// Surface created from a plug-in factory that DisplaySurfaceFactoryService looks up by a
		/// fixed GUID.
		/// </summary>
		ImageBoxDisplaySurface _displaySurface;

		/// <summary>
		/// Registers with the tool manager and subscribes to two tool preference events; Dispose
		/// removes these same three registrations, so anything added here needs a matching removal
		/// there.
		/// </summary>
		public TiledImageBox()
			: base()
		{
			// The factory returned by the service is cast to the surface factory interface; a
			// factory of another type makes the cast throw and the control is not built.
			_displaySurface = ((IPlugInFactory<ImageBoxDisplaySurface>)DisplaySurfaceFactoryService.GetPlugInFactory(new Guid("{5E2C5F35-970E-4D86-BF5A-B8B1469E0404}"))).CreateInstance();
			InitializeComponent();
            App.Instance.MainForm.ToolManager.RegisterIHPParentControlForEvents(this);
			App.Instance.Preferences.Tool.ContextMenusChanged += new ToolPreferences.ContextMenusChangedHandler(ChangeImageContextMenu);
			App.Instance.Preferences.ToolPreferencesLoadedEvent += new EventHandler(OnToolPreferencesLoaded);

		}

        /// <summary>
        /// Sets IsFloating only; the display surface, InitializeComponent and the tool manager and
        /// preference registrations belong to the parameterless constructor.
        /// </summary>
        public TiledImageBox(bool isFloating)
        {
            IsFloating = isFloating;
        }

		/// <summary>
		/// When true, OnDisplaySetChanged may replace the slot layout with a small-image default
		/// and write the resulting dimensions back into DataContext.TileDimensions.
		/// </summary>
		public bool AllowInternalChangesToLayoutSize
		{
			get { return _allowChangesToLayoutSize; }
			set { _allowChangesToLayoutSize = value; }
		}

        /// <summary>
        /// Copied onto each tile that CreateChildControl makes.
        /// </summary>
        public bool IsFloating { get; set; }

        #region Props
        /// <summary>
        /// Maps the display set's DICOM modality code to the Modality enum by position in
        /// ModalityValues.Abbreviations: a code equal to entry i yields (Modality)i. Only the first
        /// 24 entries are compared, and a missing display set, a missing code or no match yields
        /// Modality.All, which ShowContextMenu and ShowOrbitalMenu then use.
        /// </summary>
        Modality CurrentModality
        {
            get
            {
                Modality modality = Modality.All;
                if (DisplaySetDocument != null && DisplaySetDocument.DocumentData.Modality != null)
                {
                    string dicomModalityCode = DisplaySetDocument.DocumentData.Modality;
					string[] modalityValues = ModalityValues.Abbreviations;
					if(modalityValues != null)
					{
						for(int i = 0; i < 24; ++i)
						{
							if(dicomModalityCode == modalityValues[i])
							{
								modality = (Modality)i;
								break;
							}
						}
					}
                }
                return modality;
            }
        }

        /// <summary>
        /// True between the RAPID_SCROLL drag begin, which sets _imageDocStartIdx, and the drag end
        /// or display set change, which set it back to -1. RefreshSeriesInfo skips reassigning
        /// tiles while this holds so the scroll is not overwritten.
        /// </summary>
        bool IsScrolling
        {
            get
            {
                bool result = (_imageDocStartIdx != -1);
                return result;
            }
        }

        /// <summary>
        /// A new value is pushed to the ImageControl of every current tile, and CreateChildControl
        /// copies it onto tiles made later; assigning the current value does nothing.
        /// </summary>
        public bool MagnifyMode
        {
            get { return _magnifyMode; }
            set
            {
                if (value != _magnifyMode)
                {
                    _magnifyMode = value;
                    foreach (IHangingProtocolControl control in _hp.Controls)
                    {
                        ((ImageDisplayControl)control).ImageControl.MagnifyMode = _magnifyMode;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the owning LightBox by walking up the parent chain: a LightBox three levels up, or
        /// a FloatingSeriesForm two levels up that supplies its own study form. Any other shape, or
        /// a missing parent, gives null.
        /// </summary>
        public LightBox StudyForm
        {
            get
            {
                if (Parent != null && Parent.Parent != null)
                {
                    if (Parent.Parent.Parent is LightBox)
                        return Parent.Parent.Parent as LightBox;
                    if (Parent.Parent is FloatingSeriesForm)
                        return (Parent.Parent as FloatingSeriesForm).StudyForm;
                }
                return null;
            }
        }

        /// <summary>
        /// Tells the base class that this box lays its images out as tiles.
        /// </summary>
        public override SeriesViewMode ViewMode
        {
            get { return SeriesViewMode.Tiled; }
        }

        /// <summary>
        /// Passes straight through to the slot manager; InitializeDataContext turns it on when the
        /// data context's zoom type is NotDefined.
        /// </summary>
        protected bool DoSmartLayout
        {
            get
            {
                return _hp.SlotManager.DoSmartLayout;
            }
            set
            {
                _hp.SlotManager.DoSmartLayout = value;
            }
        }

        /// <summary>
        /// First and last image indices of a rapid scroll, -1 when none is running.
        /// OnDragOpBeginning sets both to the dragged tile's image, CompleteDragOp moves the last
        /// one, and OnDragOpEnded turns their difference into a new FirstVisibleImageIdx.
        /// </summary>
        int _imageDocStartIdx = -1, _imageDocLastIdx = -1;
        /// <summary>
        /// True until the first display set arrives, so the default layout logic in
        /// OnDisplaySetChanged runs once per box however many sets follow.
        /// </summary>
        bool _useDefaultImageLayout = true;
        #endregion

        #region Callbacks

        /// <summary>
        /// Raised by the hanging protocol after it has filled its controls: every hidden tile is
        /// shown first, then cines are started if the data context asks for it.
        /// </summary>
        private void OnHPControlsFilled(object sender, EventArgs e)
        {
            foreach (Control c in _hp.Controls)
            {
                if (!c.Visible)
                    c.Show();
            }

            StartCine();
        }

        /// <summary>
        /// Runs at most once until _cinesStarted is cleared again by a document change. Inside the
        /// guard AutoStartCine is true, so each tile receives true.
        /// </summary>
        protected virtual void StartCine()
        {
            if (DataContext != null && DataContext.AutoStartCine && !_cinesStarted)
            {
                _cinesStarted = true;
                foreach (Control ctrl in _hp.Controls)
                {
                    if (ctrl is ImageDisplayControl)
                        (ctrl as ImageDisplayControl).StartCine(DataContext.AutoStartCine);
                }
            }
        }
		#endregion

		#region Image display methods

        /// <summary>
        /// Moves an image to another position in the series and clears the selection.
        /// </summary>
        /// <param name="sourceIdx"></param>
        /// <param name="targetIdx"></param>
        private void MoveImageDocument(int sourceIdx, int targetIdx)
        {
            // The display set performs the reordering itself; this method only adds the
            // deselection of every selected image afterwards.
            DisplaySetDocument.MoveImage(sourceIdx, targetIdx);
            UndoSelectAllKeyImages();
        }

        private void UndoSelectAllKeyImages()
        {
            foreach (ImageDocumentViewModel doc in DisplaySetDocument.SelectedImageDocuments)
            {
                doc.IsSelected = false;
            }
        }

		/// <summary>
		/// Key-image and aggregate sets return at once; any other set hands the list to each tile's
		/// ImageControl, and an empty list is passed on unchanged.
		/// </summary>
		public void CrossLocalize(List<ImageDicomFileDocumentViewModel> images)
		{
			if (DisplaySetDocument != null && (DisplaySetDocument.DocumentData.IsKeyImages || DisplaySetDocument.IsAggregate)) return;


			foreach (IHangingProtocolControl imgctrl in _hp.Controls)
				(imgctrl.Control as ImageDisplayControl).ImageControl.CrossLocalize(images);
		}
		#endregion

		/// <summary>
		/// Linear search over the tiles by Bounds, which are in this control's client coordinates,
		/// so callers convert screen points with PointToClient first. The first tile containing the
		/// point wins; a point in a gap between tiles gives null.
		/// </summary>
		public ImageDisplayControl GetChildAtPoint(Point point)
		{
			ImageDisplayControl result = null;
			foreach (ImageDisplayControl imageDisplayControl in _hp.Controls)
			{
				if (imageDisplayControl.Bounds.Contains(point))
				{
					result = imageDisplayControl;
					break;
				}
			}

			return result;
		}

        /// <summary>
        /// Returns the active tile's ImageControl without the fallback to the first tile that the
        /// ActiveChild getter applies, so it is null until a tile has been activated.
        /// </summary>
        public ImageControl GetActiveImageControl()
        {
            if (_activeChild == null)
            {
                return null;
            }
            return _activeChild.ImageControl;
        }

		#region Public Methods

		/// <summary>
		/// Dispatches an ImageBoxCommand by its numeric id. Status starts as Success and only the
		/// default branch changes it to UnknownCommand, so a known command reports Success even
		/// when its handler returned early or showed a warning.
		/// </summary>
		public override void PerformOperation(ref ImageBoxCommand command)
		{
			command.CommandStatus = ImageBoxCommand.Status.Success;

			switch (command.Command)
			{
				case (uint)ImageBoxCommands.ZoomImagesTiled:
				case (uint)ImageBoxCommands.ZoomImagesOriginal:
				case (uint)ImageBoxCommands.ZoomImagesFill:
					ZoomImages(command);
					break;
				case (uint)ImageBoxCommands.ChooseItemLayout:
					ChooseItemLayout();
					break;
				case (uint)ImageBoxCommands.SetImageWindowLevel:
					// Both parameters must be boxed bools: the first forces the entered values
					// onto all images, the second is passed on as userDidIt.
					SetImageWindowLevel((bool)command.Parameters[0], (bool)command.Parameters[1]);
					break;
				case (uint)ImageBoxCommands.CrossLocalize:
					// A missing or wrongly typed parameter leaves the list empty, and each tile
					// still receives that empty list.
					ImageDicomFileDocumentViewModel image = command.Parameters[0] as ImageDicomFileDocumentViewModel;
					List<ImageDicomFileDocumentViewModel> imageList = new List<ImageDicomFileDocumentViewModel>();
					if(image != null)
						imageList.Add(image);
					CrossLocalize(imageList);
					break;
				case (uint)ImageBoxCommands.ReloadImages:
					ReloadSelectedImages(null);
					break;
				case ((uint)ImageBoxCommands.SelectActiveChild):
					SelectActiveChild();
					break;
				case ((uint)ImageBoxCommands.SelectFromLastSelectedChild):
					SelectFromLastSelectedChild();
					break;
				case (uint)ImageBoxCommands.ChangeItemLayout:
					// Parameters hold rows at [0] and columns at [1], both boxed as uint; Size
					// takes width first, so a 2-row, 3-column request becomes Size(3, 2). The
					// TileDimensions change reaches SetItemLayout through
					// OnDataContextPropertyChanged.
					DataContext.TileDimensions = new Size((int)(uint)command.Parameters[1],
														  (int)(uint)command.Parameters[0]);
					break;
				case (uint)ImageBoxCommands.ShowContextMenu:
					// A mode of zero or more selects the orbital menu; -1 and below keep the
					// classic context menu.
					if (App.Instance.Preferences.OrbitalMenuPrefs.Mode > -1)
					{
						ShowOrbitalMenu();
					}
					else
					{
						ShowContextMenu();
					}
					break;
				case (uint)ImageBoxCommands.SubtractReference:
					SubtractImage(command.Parameters[0] as ImageDocumentViewModel);
					break;
				case (uint)ImageBoxCommands.SyncSeries:
					SetSyncWithSeries(command.Parameters[0] as DisplaySetDocumentViewModel);
					break;
                case (uint)ImageBoxCommands.ToggleActiveSelected:
                    ToggleActiveChildSelection();
                    break;
				default:
					command.CommandStatus = ImageBoxCommand.Status.UnknownCommand;
					break;
			}
		}

		/// <summary>
		/// Handler for FormatChooserDialog.FormatChosen, so the sender is the dialog. Its rows and
		/// columns become Size(columns, rows) in TileDimensions, and the property change applies
		/// the layout.
		/// </summary>
		void OnFormatChosen(object sender, EventArgs e)
		{

			FormatChooserDialog c = sender as FormatChooserDialog;
			DataContext.TileDimensions = new Size(c.NumColumns, c.NumRows);
		}

        /// <summary>
        /// Aligns this box with an image chosen in another box. A null refDoc only clears the cross
        /// localization marker. Otherwise the set finds its matching index; with refPoint the
        /// projected pixel is stored for painting, the layout may be copied from imageLayout by
        /// preference, and then either one slot receives the match or the page scrolls so the match
        /// lands in refSlot. Exceptions thrown on the way are caught and dropped.
        /// </summary>
        public void SyncWithImage(ImageDocumentViewModel refDoc, int refSlot, bool onlyCorrespondingSlot, Vector3D refPoint, ImageSlotManager imageLayout)
        {
            if (DisplaySetDocument == null)
            {
                // This should never be hit.
                return;
            }

            if (refDoc == null)
            {
                // Clear image reverse cross localization intersection.
                DisplaySetDocument.ReverseCrossLocalizePoint.z = -1;
                // The z component carries the image index of the marker, so -1 means no tile draws
                // it; every tile is refreshed to erase the old one.
                foreach (Control ctrl in _hp.Controls)
                {
                    if (ctrl is ImageDisplayControl)
                    {
                        (ctrl as ImageDisplayControl).Refresh();
                    }
                }
                return;
            }

            try
            {
                // Returns the index in this set that matches refDoc, negative when none does; the
                // study form's cross-localizing state is passed along.
                int synchedIdx = DisplaySetDocument.SyncWithImage(refDoc, refPoint, StudyForm.CrossLocalizing);
                if (refPoint != null)
                {
                    // Use image height to count from the top.
                    int synchedIdxToUse = synchedIdx;
                    Point imagePoint = Point.Empty;
                    if (synchedIdxToUse >= 0)
                    {
                        ImageDicomFileDocumentViewModel imageObj = DisplaySetDocument[synchedIdxToUse].ImageView.DicomImage;
                        imagePoint = imageObj.ImagePointProjectionFromPatientPoint(refPoint);
                        // The patient-space point is projected onto the matched image, and if it
                        // lies farther from that image's plane than one slice thickness the index
                        // becomes -1 so no marker is drawn. With slice thickness 3, a distance of
                        // 4.5 hides the marker and a distance of 2 keeps it.
                        if (imageObj.DistanceFromImagePlane(refPoint) > imageObj.SliceThickness)
                        {
                            // too far from the plane, don't show.
                            synchedIdxToUse = -1;
                        }
                    }
                    // Packs pixel x, pixel y and the image index, or -1, into one vector that the
                    // tiles read when they paint.
                    DisplaySetDocument.ReverseCrossLocalizePoint = new Vector3D(imagePoint.X, imagePoint.Y, synchedIdxToUse);
                    foreach (Control ctrl in _hp.Controls)
                    {
                        if (ctrl is ImageDisplayControl)
                        {
                            (ctrl as ImageDisplayControl).Refresh();
                        }
                    }
                }
                if (synchedIdx >= 0)
                {
					// Unless the preference is NeverSync, the reference box's slot layout string
					// is loaded into this protocol, so both boxes show the same grid.
					if(App.Instance.Preferences.General.HPLayoutSyncOption != GeneralPreferences.HPSyncOptions.NeverSync) {
						// sync hanging protocol
						_hp.FromString(imageLayout.ToString());
					}

                    _synchedImage = onlyCorrespondingSlot;

                    // refSlot is clamped to the last tile, so refSlot 5 with 4 tiles becomes 3.
                    // Only that tile is changed, and only if it already showed a document.
                    if (onlyCorrespondingSlot)
                    {
                        if (refSlot >= _hp.Controls.Length)
                        {
                            refSlot = _hp.Controls.Length - 1;
                        }
                        IHangingProtocolControl refControl = _hp.Controls[refSlot];
                        // assign current document, if previous existed
                        if (refControl.Document != null)
                        {
                            GetIndexFromReference(DisplaySetDocument.GetImageList(), refControl.Document);

                            refControl.Document = DisplaySetDocument[synchedIdx];
                        }
                    }
                    else
                    {
                        int oldFirstVisibleIdx = DisplaySetDocument.FirstVisibleImageIdx;
                        // Scrolls so the matched image lands in refSlot: match 10 in slot 2 gives
                        // FirstVisibleImageIdx 8. When the index read back equals the old one, no
                        // index change fires to refresh the tiles, so _synchedImage asks for the
                        // manual reassignment below.
                        DisplaySetDocument.FirstVisibleImageIdx = synchedIdx - refSlot;
                        _synchedImage = (DisplaySetDocument.FirstVisibleImageIdx == oldFirstVisibleIdx);
                    }
                }
                // If can't sync but want to reset the layout, really do it.
                else if (App.Instance.Preferences.General.HPLayoutSyncOption == GeneralPreferences.HPSyncOptions.AlwaySync)
                {
                    _hp.FromString(imageLayout.ToString());
                }

                // Runs only in page mode when the first visible index did not move. The image list
                // is copied into an ArrayList because AssignDocumentsToControls takes one; a null
                // list assigns nothing.
                if (!onlyCorrespondingSlot && _synchedImage)
                {
                    // These assignments will raise the FirstVisibleImageIdx event of _hp.
                    ArrayList arrayList = new ArrayList();
                    object[] images = DisplaySetDocument.GetImageList();
                    if (images != null)
                    {
                        foreach (object img in images)
                        {
                            arrayList.Add(img);
                        }
                    }
                    _hp.AssignDocumentsToControls(arrayList, DisplaySetDocument.FirstVisibleImageIdx, AreExpectedImagesLoaded);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Releases the kept ejection fraction annotation, so the next ejection fraction drag
        /// begins a new annotation instead of adjusting thresholds.
        /// </summary>
        public void EndActiveAnnotation()
        {
            _activeAnnotation = null;
        }

		public void FlipImageHorizontal()
		{
			if (DisplaySetDocument != null)
			{
				// A false result means the flip reached no image; with at least one image in the
				// set the study form shows its image selection warning, while an empty set stays
				// silent.
				if (!DisplaySetDocument.PerformOperationOnImages(ImageDocumentViewModel.Operation.FLIP_HORIZONTAL, null, false, true))
				{
					if (DisplaySetDocument.ImageCount > 0)
						StudyForm.ShowImageSelectionWarning();
				}
			}
		}

		public void FlipImageVertical()
		{
			if (DisplaySetDocument != null)
			{
				if (!DisplaySetDocument.PerformOperationOnImages(ImageDocumentViewModel.Operation.FLIP_VERTICAL, null, false, true))
				{
					if (DisplaySetDocument.ImageCount > 0)
						StudyForm.ShowImageSelectionWarning();
				}
			}
		}

		public void RotateImageClockwise()
		{
			if (DisplaySetDocument != null)
			{
				if (DisplaySetDocument.ImageCount > 0)
				{
					// Unlike the flips, rotation requires images before trying, so any false
					// result shows the selection warning.
					if (DisplaySetDocument.PerformOperationOnImages(ImageDocumentViewModel.Operation.ROTATE_RIGHT, null, false, true))
					{
						// Get reference to first doc in DisplaySet.
						if (DisplaySetDocument.ImageCount > 0)
						{
							// After a successful turn the first visible image's width and height
							// are read again and handed to the protocol before all documents are
							// reassigned from FirstVisibleImageIdx, so tile sizing follows the
							// rotated image.
							ImageDicomFileDocumentViewModel firstDoc = DisplaySetDocument[DisplaySetDocument.FirstVisibleImageIdx].ImageView.DicomImage;
							_hp.ImageSize = new Size(firstDoc.Width, firstDoc.Height);
							// Tell HP to reassign so that all images are also moved to appropriate locations.
							_hp.AssignDocumentsToControls(new ArrayList(DisplaySetDocument.GetImageList()), DisplaySetDocument.FirstVisibleImageIdx, AreExpectedImagesLoaded);
						}
					}
					else
						StudyForm.ShowImageSelectionWarning();
				}
			}
		}

		public void RotateImageCounterClockwise()
		{
			if (DisplaySetDocument != null)
			{
				if (DisplaySetDocument.ImageCount > 0)
				{
					if (DisplaySetDocument.PerformOperationOnImages(ImageDocumentViewModel.Operation.ROTATE_LEFT, null, false, true))
					{
						// Get reference to first doc in DisplaySet.
						if (DisplaySetDocument.ImageCount > 0)
						{
							ImageDicomFileDocumentViewModel firstDoc = DisplaySetDocument[DisplaySetDocument.FirstVisibleImageIdx].ImageView.DicomImage;
							_hp.ImageSize = new Size(firstDoc.Width, firstDoc.Height);
							// Tell HP to reassign so that all images are also moved to appropriate locations.
							_hp.AssignDocumentsToControls(new ArrayList(DisplaySetDocument.GetImageList()), DisplaySetDocument.FirstVisibleImageIdx, AreExpectedImagesLoaded);
						}
					}
					else
						StudyForm.ShowImageSelectionWarning();
				}
			}
		}

        /// <summary>
        /// Repaints only the tile under the cursor; positions in gaps between tiles do nothing.
        /// </summary>
        public void RefreshMagnifyImage(Point cursorPosition)
        {
            ImageDisplayControl childAtPoint = GetChildAtPoint(cursorPosition);
            if (childAtPoint != null)
            {
                childAtPoint.Invalidate();
            }
        }

		#endregion

		#region Navigation methods

		/// <summary>
		/// Each navigation method sets FirstVisibleImageIdx, reads it back, asks the main form to
		/// sync other boxes to that image as slot 0 with no point, and raises ImagesScrolled only
		/// when it has listeners, selecting the active tile first while cross localizing. An empty
		/// or missing set does nothing.
		/// </summary>
		public void MoveFirst()
		{
			if (DisplaySetDocument != null && DisplaySetDocument.ImageCount > 0)
			{
				DisplaySetDocument.FirstVisibleImageIdx = 0;
				App.Instance.MainForm.SyncWithImage(DisplaySetDocument[DisplaySetDocument.FirstVisibleImageIdx], 0, false, null, this.HangingProtocol.SlotManager);

				if (this.ImagesScrolled != null)
				{
					if (StudyForm.CrossLocalizing == true) SelectActiveChild();
					this.ImagesScrolled(this, EventArgs.Empty);
				}
			}
		}

		public void MoveLast()
		{
			if (DisplaySetDocument != null && DisplaySetDocument.ImageCount > 0)
			{
				// Puts the last image first, e.g. index 39 for 40 images; the value read back from
				// the set is what other boxes are synced to.
				DisplaySetDocument.FirstVisibleImageIdx = DisplaySetDocument.ImageCount - 1;
				App.Instance.MainForm.SyncWithImage(DisplaySetDocument[DisplaySetDocument.FirstVisibleImageIdx], 0, false, null, this.HangingProtocol.SlotManager);

				if (this.ImagesScrolled != null)
				{
					if (StudyForm.CrossLocalizing == true) SelectActiveChild();
					this.ImagesScrolled(this, EventArgs.Empty);
				}
			}
		}

        public void NextItem()
        {
            if (DisplaySetDocument != null && DisplaySetDocument.ImageCount > 0)
            {
                // Steps by one image; what happens past either end is decided by the set's
                // FirstVisibleImageIdx setter, and the value read back is used for syncing.
                DisplaySetDocument.FirstVisibleImageIdx = DisplaySetDocument.FirstVisibleImageIdx + 1;
				App.Instance.MainForm.SyncWithImage(DisplaySetDocument[DisplaySetDocument.FirstVisibleImageIdx], 0, false, null, this.HangingProtocol.SlotManager);

				if (this.ImagesScrolled != null)
				{
					if (StudyForm.CrossLocalizing == true) SelectActiveChild();
					this.ImagesScrolled(this, EventArgs.Empty);
				}
            }
        }

        public void NextPage()
        {
            if (DisplaySetDocument != null && DisplaySetDocument.ImageCount > 0)
            {
                // Steps by one page of tiles: a grid 3 rows high and 4 columns wide moves 12
                // images, e.g. from 0 to 12.
                DisplaySetDocument.FirstVisibleImageIdx = DisplaySetDocument.FirstVisibleImageIdx + _hp.Dimensions.Height * _hp.Dimensions.Width;
                App.Instance.MainForm.SyncWithImage(DisplaySetDocument[DisplaySetDocument.FirstVisibleImageIdx], 0, false, null, this.HangingProtocol.SlotManager);

				if (this.ImagesScrolled != null)
				{
					if (StudyForm.CrossLocalizing == true) SelectActiveChild();
					this.ImagesScrolled(this, EventArgs.Empty);
				}
            }
        }

        public void PreviousItem()
        {
            if (DisplaySetDocument != null && DisplaySetDocument.ImageCount > 0)
            {
                DisplaySetDocument.FirstVisibleImageIdx = DisplaySetDocument.FirstVisibleImageIdx - 1;
				App.Instance.MainForm.SyncWithImage(DisplaySetDocument[DisplaySetDocument.FirstVisibleImageIdx], 0, false, null, this.HangingProtocol.SlotManager);

				if (this.ImagesScrolled != null)
				{
					if (StudyForm.CrossLocalizing == true) SelectActiveChild();
					this.ImagesScrolled(this, EventArgs.Empty);
				}
            }
        }

        public void PreviousPage()
        {
            if (DisplaySetDocument != null && DisplaySetDocument.ImageCount > 0)
            {
                // Steps back by one page of tiles, e.g. from 12 to 0 on a 3 by 4 grid.
                DisplaySetDocument.FirstVisibleImageIdx = DisplaySetDocument.FirstVisibleImageIdx - _hp.Dimensions.Height * _hp.Dimensions.Width;
                App.Instance.MainForm.SyncWithImage(DisplaySetDocument[DisplaySetDocument.FirstVisibleImageIdx], 0, false, null, this.HangingProtocol.SlotManager);

				if (this.ImagesScrolled != null)
				{
					if (StudyForm.CrossLocalizing == true) SelectActiveChild();
					this.ImagesScrolled(this, EventArgs.Empty);
				}
            }
        }

		#endregion

		#region WindowLevel methods

		/// <summary>
		/// Reads 0 without a display set. The setter keeps the current window, applies the new
		/// level to all images and marks it as a user change.
		/// </summary>
		public int Level
		{
			get
			{
				int level = 0;

				if (DisplaySetDocument != null)
					level = DisplaySetDocument.Level;

				return level;
			}

			set
			{
				if (DisplaySetDocument != null)
					DisplaySetDocument.SetImageWindowLevel(DisplaySetDocument.Window, value, true, true);
			}
		}

		/// <summary>
		/// Reads 0 without a display set. The setter keeps the current level, applies the new
		/// window to all images and marks it as a user change.
		/// </summary>
		public int Window
		{
			get
			{
				int window = 0;

				if (DisplaySetDocument != null)
					window = DisplaySetDocument.Window;

				return window;
			}

			set
			{
				if (DisplaySetDocument != null)
					DisplaySetDocument.SetImageWindowLevel(value, DisplaySetDocument.Level, true, true);
			}
		}

		public void InvertWindowLevel()
		{
			if (DisplaySetDocument != null)
			{
				// Toggles inversion on the images the set chooses; a false result with images
				// present shows the selection warning.
				if (!DisplaySetDocument.PerformOperationOnImages(ImageDocumentViewModel.Operation.TOGGLE_INVERTED, null, false, false))
				{
					if (DisplaySetDocument.ImageCount > 0)
						StudyForm.ShowImageSelectionWarning();
				}
			}
		}

		/// <summary>
		/// Unlike the Level and Window setters, lets the caller decide whether the values reach
		/// every image; nothing happens without a display set.
		/// </summary>
		public void SetWindowAndLevel(int window, int level, bool applyToAll)
		{
			if (DisplaySetDocument != null)
			{
				DisplaySetDocument.SetImageWindowLevel(window, level, applyToAll, true);
			}
		}
		#endregion

		#region Calciium Scoring related methods

		/// <summary>
		/// Names the scoring session after the series description, or an empty string when no
		/// display set is attached.
		/// </summary>
		string ICalciumScoringController.ScoringSessionName
		{
			get { return (DisplaySetDocument == null ? "" : DisplaySetDocument.DocumentData.SeriesDescription); }
		}

		/// <summary>
		/// A ClickOnce network deployment uses its data directory, any other run the local user
		/// folder; GenerateReport writes both the logo and the HTML report here.
		/// </summary>
		private string CalciumScoringReportDirectory
		{
			get
			{
				if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
				{
					return System.Deployment.Application.ApplicationDeployment.CurrentDeployment.DataDirectory;
				}
				return Settings.LocalUserFolder;
			}
		}

		/// <summary>
		/// Raises the scoring controller's ScoresChanged event through the private delegate
		/// property that the explicit add and remove accessors below wrap.
		/// </summary>
		private void OnCalciumScoresChanged()
		{
			if (this.CalciumScoresChanged != null)
			{
				this.CalciumScoresChanged(this,EventArgs.Empty);
			}
		}

		/// <summary>
		/// Backing delegate for the explicit interface event; += on the property reads it, combines
		/// the handler and writes the result back.
		/// </summary>
		private EventHandler CalciumScoresChanged { get; set; }
		event EventHandler ICalciumScoringController.ScoresChanged
		{
			add { this.CalciumScoresChanged += value; }
			remove { this.CalciumScoresChanged -= value; }
		}

		/// <summary>
		/// Collects score annotations from two places for each image: every overlay view's
		/// annotation list, and the annotation manager's list for the image's current frame. The
		/// result is a new array, empty when no display set is attached.
		/// </summary>
		AnnotationCalciumScore[] ICalciumScoringController.CalciumScoringAnnotations
		{
			get
			{
				List<AnnotationCalciumScore> scoreAnnotations = new List<AnnotationCalciumScore>();

				if (this.DisplaySetDocument != null)
				{
					foreach (ImageDocumentViewModel document in this.DisplaySetDocument)
					{
						foreach (Meltavex.Pacs.ViewerDicomImaging.DicomImageView.OverlayView view in document.ImageView.OverlayViews)
						{
							foreach (Annotation annotation in view.Annotations)
							{
								if ((annotation as AnnotationCalciumScore) != null)
								{
									scoreAnnotations.Add(annotation as AnnotationCalciumScore);
								}
							}
						}
						foreach (Annotation annotation in document.ImageView.DicomImage.AnnotationManager.GetAnnotations(document.ImageView.DicomImage, document.ImageView.FrameNumber))
						{
							if ((annotation as AnnotationCalciumScore) != null)
							{
								scoreAnnotations.Add(annotation as AnnotationCalciumScore);
							}
						}
					}
				}
				return scoreAnnotations.ToArray();
			}
		}

		void ICalciumScoringController.UndoAnnotation()
		{
			// Undoes only when the active tile's last annotation is a calcium score, so other
			// annotation kinds on that tile are left alone, and then tells listeners the scores
			// changed.
			if (this._activeChild != null && this._activeChild.ImageControl.ImageView.LastAnnotation as AnnotationCalciumScore != null)
			{
				_activeChild.ImageControl.ImageView.UndoAnnotation();
				OnCalciumScoresChanged();
			}
		}

		void ICalciumScoringController.DeleteAnnotations(CoronaryArtery artery)
		{
			if (this.DisplaySetDocument != null)
			{
				foreach (ImageDocumentViewModel document in this.DisplaySetDocument)
				{
					foreach (Meltavex.Pacs.ViewerDicomImaging.DicomImageView.OverlayView view in document.ImageView.OverlayViews)
					{
						foreach (Annotation annotation in view.Annotations.ToArray(typeof(Annotation)))
						{
							if ((annotation as AnnotationCalciumScore) != null)
							{
								AnnotationCalciumScore scoreAnnotation = annotation as AnnotationCalciumScore;
								// An artery equal to the combined flags None, LCX, LAD, LM and RCA
								// deletes every score annotation; any other value deletes only
								// that artery's. The overlay list is copied with ToArray first so
								// DeleteAnnotation can remove from the list being walked.
								if (artery == (CoronaryArtery.None | CoronaryArtery.LCX | CoronaryArtery.LAD | CoronaryArtery.LM
								| CoronaryArtery.RCA) || artery == scoreAnnotation.Artery)
								{
									view.DeleteAnnotation(annotation);
								}
							}
						}
					}
					foreach (Annotation annotation in document.ImageView.DicomImage.AnnotationManager.GetAnnotations(document.ImageView.DicomImage, document.ImageView.FrameNumber))
					{
						if ((annotation as AnnotationCalciumScore) != null)
						{
							AnnotationCalciumScore scoreAnnotation = annotation as AnnotationCalciumScore;
							if (artery == (CoronaryArtery.None | CoronaryArtery.LCX | CoronaryArtery.LAD | CoronaryArtery.LM
							| CoronaryArtery.RCA) || artery == scoreAnnotation.Artery)
							{
								// Annotations kept by the annotation manager are removed by
								// instance UID and frame number rather than through the overlay
								// view.
								document.ImageView.DicomImage.AnnotationManager.RemoveAnnotation(document.ImageView.DicomImage.InstanceUID, document.ImageView.FrameNumber, annotation);
							}
						}
					}
				}
				OnCalciumScoresChanged();
			}
		}

		/// <summary>
		/// Defaults to RCA; OnDragOpBeginning stamps each new calcium score annotation with this
		/// value.
		/// </summary>
		private CoronaryArtery _activeScoringArtery = CoronaryArtery.RCA;
		CoronaryArtery ICalciumScoringController.ActiveScoringArtery
		{
			get { return _activeScoringArtery; }
			set 
			{ 
				// Any artery other than None sets a fixed highlight threshold of 130 on the
				// display set, and None clears it by passing null; a set that does not provide
				// image view settings is left unchanged.
				_activeScoringArtery = value;
				// make looking for calcium more likely
				IImageViewSettingsProvider provider = this.DisplaySetDocument as IImageViewSettingsProvider;
				if (provider != null)
				{
					provider.SetHighlightThreshold(this._activeScoringArtery == CoronaryArtery.None ? (int?)null : 130);
				}
			}
		}

		/// <summary>
		/// Builds an HTML report: the site logo and a report template for the current UI culture
		/// come from the data source's site data service, the logo is written beside the report,
		/// comment placeholders in the template are filled with HTML-encoded study values and
		/// per-artery scores, and the page is saved as CalciumScoringReport.htm and opened. Any
		/// failure, including a missing logo or template, ends in App.Instance.ShowError.
		/// </summary>
		void ICalciumScoringController.GenerateReport(ArteryCalciumScore[] scores)
		{
			if (this.DisplaySetDocument == null)
				return;
			StudyDocumentViewModel studyDocumentViewModel = this.DisplaySetDocument.Parent;
			DataSource dataSource = studyDocumentViewModel.Model.DocumentData.Datasource;

			try
			{
                string path;
				ISiteData siteDataService = dataSource.GetMeltavexServiceInterface<ISiteData>();
                // Save image to local directory so html can find it.
                byte[] noradLogo = siteDataService.GetSiteFile(FileType.SiteLogo,
                System.Threading.Thread.CurrentThread.CurrentUICulture);
                if (noradLogo == null)
                {
                    throw new ApplicationException(Strings.R_TiledImageBox0002);
                }

                // The logo file is named after the FileType value plus .jpg and placed in the
                // report directory, so the saved page can refer to it by that name.
                File.WriteAllBytes(Path.Combine(CalciumScoringReportDirectory, String.Format("{0}.jpg", FileType.SiteLogo.ToString())), noradLogo);

				// Download the report template file from the site
				byte[] reportData = siteDataService.GetSiteFile(FileType.CalciumScoringReportTemplate, System.Threading.Thread.CurrentThread.CurrentUICulture);
                if (reportData == null)
                {
                    throw new ApplicationException(Strings.R_TiledImageBox0003);
                }

				StringBuilder sb;
				// Convert bytes to chars in the resulting stream
				using (MemoryStream msr = new MemoryStream(reportData))
				{
					using (StreamReader sr = new StreamReader(msr))
					{
						String report = sr.ReadToEnd();
						// Capacity starts at twice the template length to leave room for the
						// inserted values.
						sb = new StringBuilder(report, report.Length * 2); // chances are that we're going to add stuff (referenced link db) to the string
					}
				}

				sb.Replace("<!--Facility-->", System.Net.WebUtility.HtmlEncode(studyDocumentViewModel.Model.DocumentData.FacilityName));
				sb.Replace("<!--PatientName-->", System.Net.WebUtility.HtmlEncode(String.Format("{0} {1}", studyDocumentViewModel.Model.DocumentData.Patient.FirstName, studyDocumentViewModel.Model.DocumentData.Patient.LastName)));
				sb.Replace("<!--PatientID-->", System.Net.WebUtility.HtmlEncode(string.Format("{0} ({1})", studyDocumentViewModel.Model.DocumentData.Patient.ID, studyDocumentViewModel.Model.DocumentData.Patient.PatientGroup)));

				PersonGender gender = studyDocumentViewModel.Model.DocumentData.Patient.Gender;
				sb.Replace("<!--Gender-->", System.Net.WebUtility.HtmlEncode(gender.ToString()));
				sb.Replace("<!--ProcedureDate-->", System.Net.WebUtility.HtmlEncode(studyDocumentViewModel.DateString));
				sb.Replace("<!--DOB-->", System.Net.WebUtility.HtmlEncode(studyDocumentViewModel.Model.DocumentData.Patient.DateOfBirth.ToShortDateString()));
				sb.Replace("<!--Accession-->", System.Net.WebUtility.HtmlEncode(studyDocumentViewModel.Model.DocumentData.AccessionNumber));
				// Age in whole years: days since birth divided by 365.4 and floored, e.g. 3653
				// days gives 9.997 and so 9. The number is inserted without HTML encoding.
				sb.Replace("<!--Age-->", Convert.ToInt32(Math.Floor((DateTime.Now - studyDocumentViewModel.Model.DocumentData.Patient.DateOfBirth).TotalDays / 365.4)).ToString());
				sb.Replace("<!--ReferringPhysician-->", System.Net.WebUtility.HtmlEncode(studyDocumentViewModel.Model.DocumentData.ReferringPhysician.ToFirstNameLastNameString()));

				// For each CoronaryArtery value the placeholders named after the artery plus
				// LesionCount, LesionVolume and LesionScore are replaced; an artery missing from
				// scores gets 0, and volume and score use one decimal, so 12.345 becomes 12.3.
				foreach (CoronaryArtery artery in Enum.GetValues(typeof(CoronaryArtery)))
				{
					ArteryCalciumScore score = Array.Find(scores, delegate(ArteryCalciumScore score1) { return score1.Artery == artery; });
					foreach (String field in new String[] { "LesionCount", "LesionVolume", "LesionScore" })
					{
						sb.Replace(String.Format("<!--{0}LesionCount-->", artery.ToString()), (score == null ? "0" : score.Lesions.ToString()));
						sb.Replace(String.Format("<!--{0}LesionVolume-->", artery.ToString()), (score == null ? "0" : score.Volume.ToString("F1")));
						sb.Replace(String.Format("<!--{0}LesionScore-->", artery.ToString()), (score == null ? "0" : score.Score.ToString("F1")));
					}
				}

				path = Path.Combine(CalciumScoringReportDirectory, "CalciumScoringReport.htm");

				File.WriteAllText(path, sb.ToString());

				// Process.Start on an .htm path opens the file with the program registered for
				// that extension.
				Process.Start(path); // launch external web browser to see report
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(dataSource, Strings.R_TiledImageBox0004, studyDocumentViewModel == null ? (Logging.Context)null : studyDocumentViewModel.Model.GetContext(), ex);
			}
		}
		#endregion


        #region IHangingProtocolParentControl Members
        /// <summary>
        /// Assignments have no effect; the protocol is only created in InitializeDataContext.
        /// </summary>
        public LegacyHangingProtocol HangingProtocol
		{
			get { return _hp; }
			set { ; }
		}

        /// <summary>
        /// The getter activates the first tile when none is active, so callers get a tile whenever
        /// any exist. For a different value, the setter tells the old tile it is deactivated in
        /// favour of the new one, tells the new tile it is activated after the old one, then raises
        /// ActiveChildChanged and ActiveDocumentChanged with the old tile and its document. The
        /// value must be an ImageDisplayControl or null, otherwise the cast throws.
        /// </summary>
        public IHangingProtocolControl ActiveChild
        {
            get
            {
                if (_activeChild == null && _hp.Controls.Length > 0)
                {
                    ActiveChild = (ImageDisplayControl)_hp.Controls[0].Control;
                }

                return _activeChild;
            }
            set
            {
                if (_activeChild != value)
                {
                    IHangingProtocolControl oldValue = _activeChild;
                    if (_activeChild != null)
                    {
                        _activeChild.HPDeactivated(value);
                    }
                    ImageDisplayControl oldControl = _activeChild;
                    _activeChild = (ImageDisplayControl)value;
                    if (_activeChild != null)
                    {
                        _activeChild.HPActivated(oldValue);
                    }
                    if (ActiveChildChanged != null)
                    {
                        ActiveChildChanged(this, oldControl);
                    }
					if (this.ActiveDocumentChanged != null)
					{
						this.ActiveDocumentChanged(this, oldControl == null ? (DicomDocument)(null) : oldControl.Document);
					}
                }
            }
        }

        public event ActiveChildChangedHandler ActiveChildChanged;
		public event ActiveDocumentChangedHandler ActiveDocumentChanged;
		#endregion

		#region IHangingProtocolParentControl Members


		/// <summary>
		/// Signature used to marshal CreateChildControl onto the UI thread.
		/// </summary>
		protected delegate IHangingProtocolControl CreateChildControlDelegate(int  index);

        /// <summary>
        /// Called by the hanging protocol for each slot. Each tile gets drag, drop, mouse-up,
        /// document-change and action button handlers, the box's magnify mode, the data context's
        /// default zoom and a tool manager registration; RemoveChildControl must undo exactly the
        /// same set.
        /// </summary>
        public virtual IHangingProtocolControl CreateChildControl(int index)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new CreateChildControlDelegate(this.CreateChildControl), new object[] { index });
            }
            ImageDisplayControl idc = new ImageDisplayControl();
            idc.DragOpBeginning += new DicomImageControl.DragOpHandler(OnDragOpBeginning);
            idc.DragOpPerformed += new DicomImageControl.DragOpHandler(OnDragOpPerformed);
            idc.DragOpEnded += new DicomImageControl.DragOpHandler(OnDragOpEnded);
            idc.DragOver += new DragEventHandler(OnImageControlDragOver);
            idc.DragDrop += new DragEventHandler(OnImageControlDragDrop);
            idc.MouseUp += new MouseEventHandler(OnImageControlMouseUp);
			idc.DocumentChanged += new DocumentChangedHandler(OnImageControlDocumentChanged);
            idc.ImageControl.MagnifyMode = MagnifyMode;
			idc.ImageControl.SetDefaultZoom(DataContext.ZoomType,
				DataContext.ZoomLevel);
			idc.ActionButtonClicked += new EventHandler<ActionButtonClickEventArgs>(OnActionButtonClicked);
            idc.IsFloating = IsFloating;
			App.Instance.MainForm.ToolManager.RegisterImageControlForMouseClicks(idc.ImageControl);
            Controls.Add(idc);

            return idc;
        }

        /// <summary>
        /// Removing with new delegate instances works because delegates compare equal by target and
        /// method; after unhooking and unregistering, the tile leaves Controls and is disposed.
        /// </summary>
        public void RemoveChildControl(IHangingProtocolControl control)
        {
            ImageDisplayControl idc = (ImageDisplayControl)control.Control;
            idc.DragOpBeginning -= new DicomImageControl.DragOpHandler(OnDragOpBeginning);
            idc.DragOpPerformed -= new DicomImageControl.DragOpHandler(OnDragOpPerformed);
            idc.DragOpEnded -= new DicomImageControl.DragOpHandler(OnDragOpEnded);
            idc.DragOver -= new DragEventHandler(OnImageControlDragOver);
            idc.DragDrop -= new DragEventHandler(OnImageControlDragDrop);
            idc.MouseUp -= new MouseEventHandler(OnImageControlMouseUp);
            idc.DocumentChanged -= new DocumentChangedHandler(OnImageControlDocumentChanged);
			idc.ActionButtonClicked -= new EventHandler<ActionButtonClickEventArgs>(OnActionButtonClicked);
			App.Instance.MainForm.ToolManager.UnregisterImageControlForMouseClicks(idc.ImageControl);
            Controls.Remove(idc);
            idc.Dispose();
        }

        /// <summary>
        /// Counts every child control of the box, which CreateChildControl fills with tiles.
        /// </summary>
        public int ControlCount
        {
            get
            {
                return Controls.Count;
            }
        }

        /// <summary>
        /// Clears every tile and assigns the whole image list again from FirstVisibleImageIdx;
        /// AreExpectedImagesLoaded tells the protocol whether the set is complete. Nothing happens
        /// without a display set.
        /// </summary>
        public void UpdateControls()
        {
            if (DisplaySetDocument != null)
            {
                _hp.ClearAllDocuments();
                ArrayList arrayList = new ArrayList();
                object[] images = DisplaySetDocument.GetImageList();
                if (images != null)
                {
                    foreach (object img in images)
                    {
                        arrayList.Add(img);
                    }
                }
                _hp.AssignDocumentsToControls(arrayList, DisplaySetDocument.FirstVisibleImageIdx, AreExpectedImagesLoaded);
            }
        }

        public event EventHandler ImageSelectionChanged;
        public event EventHandler ImagesScrolled;
        public event EventHandler<ActionButtonClickEventArgs> ActionButtonClicked;
        #endregion

        /// <summary>
        /// Raised when a window/level drag ends, with the document as sender, or when an ejection
        /// fraction drag produces an annotation, with that annotation as sender.
        /// </summary>
        public event DragOpEndedHandler DragOpEnded;

        public delegate void DragOpEndedHandler(object sender, DicomImageControl.DragOpEventArgs e);

        #region Event Callbacks

        /// <summary>
        /// Accepts DragDropData carrying one image or a list. On a key-image or aggregate set, Copy
        /// adds the images (key images through the study form, aggregates as copies numbered after
        /// the last image) and Move reorders them within the set. On any other set the effect is
        /// reported as Move and nothing is added. Other data goes to the base class.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            ImageDocumentViewModel imageDoc;
            List<ImageDocumentViewModel> list;
            
            if (e.Data.GetDataPresent(typeof(DragDropData)))
            {
                DragDropData data = e.Data.GetData(typeof(DragDropData)) as DragDropData;
                imageDoc = data.GetData<ImageDocumentViewModel>();
				list = data.GetData<List<ImageDocumentViewModel>>();

                if (imageDoc != null )
                {
					if(DisplaySetDocument.DocumentData.IsKeyImages || DisplaySetDocument.IsAggregate)
					{

						if (e.Effect == DragDropEffects.Copy)
                        {
                            if (DisplaySetDocument.DocumentData.IsKeyImages)
							{
								List<ImageDocumentViewModel> images = new List<ImageDocumentViewModel>();
								images.Add(imageDoc);
								this.StudyForm.AddToKeyImages(images);
							}
                            else if (DisplaySetDocument.IsAggregate)
                            {
                                // The copy gets InstanceNumber ImageCount + 1, e.g. 7 in a 6-image
                                // set, keeps its source series UID, and the set and its study are
                                // marked so the new image is saved.
                                ImageDocumentViewModel imageDocAggregate = imageDoc.CopyToSeries(DisplaySetDocument, null);
                                imageDocAggregate.DocumentData.InstanceNumber = DisplaySetDocument.ImageCount + 1;
                                imageDocAggregate.ImageView.DicomImage.SaveOriginalSeriesUID();
                                DisplaySetDocument.AddImage(imageDocAggregate, true, true);
                                DisplaySetDocument.ForceSaveImages = true;
                                DisplaySetDocument.Parent.Model.IsDirty = true;
                            }

                            SendWmMouseActivateMessage();
                        }
                        else if (e.Effect == DragDropEffects.Move)
                        {
                            // If dragging onto a scope, drop at end of series.
                            int targetIdx = -1;
                            // Setting None makes the DoDragDrop call in DragAndDropImages return
                            // None, so its removal step, which runs only on Move, does not delete
                            // the images just reordered.
                            e.Effect = DragDropEffects.None;

                            ImageDisplayControl idc  = GetChildAtPoint(PointToClient(Cursor.Position));
                            // Drop in last slot.
                            if (idc != null && imageDoc != null)
                            {
                                // The target is the InstanceNumber of the image under the cursor,
                                // or ImageCount over an empty tile so the image goes to the end;
                                // instance numbers serve as the positions MoveImage takes. A drop
                                // between tiles moves nothing.
                                if (idc.Document != null)
                                    targetIdx = ((ImageDocumentViewModel)idc.Document).DocumentData.InstanceNumber;
                                else
                                    targetIdx = DisplaySetDocument.ImageCount;

                                // This knows how to reposition the images and update the FirstVisibleIdx as req'd.
                                MoveImageDocument(imageDoc.DocumentData.InstanceNumber, targetIdx);
                            }
                        }
                    }
                    else
                    {
                        // A drop on an ordinary set only reports Move; the drag source then
                        // decides, in DragAndDropImages, whether to remove the images from its own
                        // set.
                        e.Effect = DragDropEffects.Move;
						return;
                    }
                }
                else if( list != null )
                {
					// Applies the single-image rules to each image of the list in order, and
					// SendWmMouseActivateMessage follows once for the whole list.
					if(DisplaySetDocument.DocumentData.IsKeyImages || DisplaySetDocument.IsAggregate)
					{
						// Key View case
                        foreach (ImageDocumentViewModel doc in list)
                        {
                            if (e.Effect == DragDropEffects.Copy)
                            {
                                if (DisplaySetDocument.DocumentData.IsKeyImages)
                                {
                                    List<ImageDocumentViewModel> images1 = new List<ImageDocumentViewModel>();
                                    images1.Add(doc);
                                    this.StudyForm.AddToKeyImages(images1);
                                }

                                // Aggregate case
                                else if (DisplaySetDocument.IsAggregate)
                                {
                                    ImageDocumentViewModel imageDocAggregate = doc.CopyToSeries(DisplaySetDocument, null);
                                    imageDocAggregate.DocumentData.InstanceNumber = DisplaySetDocument.ImageCount + 1;
                                    imageDocAggregate.ImageView.DicomImage.SaveOriginalSeriesUID();
                                    DisplaySetDocument.AddImage(imageDocAggregate, true, true);
                                    DisplaySetDocument.ForceSaveImages = true;
                                    DisplaySetDocument.Parent.Model.IsDirty = true;
                                }
                            }
                            else
                            {
                                // If dragging onto a scope, drop at end of series.
                                int targetIdx = -1;
                                e.Effect = DragDropEffects.None;

                                ImageDisplayControl idc = GetChildAtPoint(PointToClient(Cursor.Position));
                                // Drop in last slot.
                                if (idc != null && doc != null)
                                {
                                    if (idc.Document != null)
                                        targetIdx = ((ImageDocumentViewModel)idc.Document).DocumentData.InstanceNumber;
                                    else
                                        targetIdx = DisplaySetDocument.ImageCount;

                                    // This knows how to reposition the images and update the FirstVisibleIdx as req'd.
                                    MoveImageDocument(doc.DocumentData.InstanceNumber, targetIdx);
                                }
                            }
                        }
                        SendWmMouseActivateMessage();
                    }
                    else
                    {
                        e.Effect = DragDropEffects.Move;
						return;
                    }
                }
            }
            else
            {
                base.OnDragDrop(e);
            }
        }

        /// <summary>
        /// The effect comes from the single image or, for a list, its first element; an empty list
        /// allows nothing. Data of other types keeps whatever base.OnDragOver chose.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
			if(e.Data.GetDataPresent(typeof(DragDropData)))
			{
				DragDropData data = e.Data.GetData(typeof(DragDropData)) as DragDropData;
				ImageDocumentViewModel imageDoc = data.GetData<ImageDocumentViewModel>();
				if (imageDoc != null)
				{
					e.Effect = GetDragEffectForDicomFile(this.DisplaySetDocument,imageDoc);
					return;
				}
				List<ImageDocumentViewModel> list = data.GetData<List<ImageDocumentViewModel>>();
				if (list != null)
				{
					if (list.Count == 0)
					{
						e.Effect = DragDropEffects.None;
					}
					else
					{
						e.Effect = GetDragEffectForDicomFile(DisplaySetDocument, list[0]);
					}
					return;
				}
			}
        }

		/// <summary>
		/// Into a key-image or aggregate set, an image already belonging to it moves and any other
		/// is copied; into an ordinary set, only an image coming from a key-image or aggregate set
		/// is accepted, as Move. Everything else, including a null set or image, gives None.
		/// </summary>
		DragDropEffects GetDragEffectForDicomFile(DisplaySetDocumentViewModel displayset, ImageDocumentViewModel image)
		{
			DragDropEffects result = DragDropEffects.None;
			if (displayset != null && image != null)
			{
				if (displayset.IsAggregate || displayset.DocumentData.IsKeyImages)
				{
					if (displayset == image.Parent)
					{
						result = DragDropEffects.Move;
					}
					else
					{
						result = DragDropEffects.Copy;
					}
				}
				else if (image.Parent != null)
				{
					if (image.Parent.IsAggregate || image.Parent.DocumentData.IsKeyImages)
					{
						result = DragDropEffects.Move;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// From another thread, posts RefreshSeriesInfo to the UI thread at most once per 500 ms
		/// and drops events inside that window; the 600 ms timer restarted by each refresh picks up
		/// later changes. On the UI thread it also clears _cinesStarted so the next fill starts
		/// cines again.
		/// </summary>
		private void OnDocumentChanged(DicomDocument sender)
		{

			if ( base.InvokeRequired ) 
			{
                var tickCount = Environment.TickCount;
                uint sendTimeThreshold = 500;
				// The subtraction is done in long and truncated to uint, so the gap stays right
				// across a TickCount wrap: a stored 4294967196 (from -100) and a current 396 give
				// 496, which is still inside the window.
				if( ((uint)(tickCount - _docChangedTickCount) > sendTimeThreshold) )
				{
                    _docChangedTickCount = (uint)tickCount;
					BeginInvoke( new MethodInvoker( RefreshSeriesInfo ), null );
				}
			}
			else
			{
                _cinesStarted = false;
				RefreshSeriesInfo();
			}
		}

		private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			DicomDocument dsdv = sender as DicomDocument;
			// Only the State property matters; its value is forwarded together with the document.
			switch (e.PropertyName)
			{
				case "State":
					OnDocumentStatusChanged(dsdv, dsdv.State);
					break;
				default:
					break;
			}
		}

		private void OnDocumentStatusChanged(DicomDocument sender, DocumentState status)
		{
			// Each state change refreshes the tiles, and reaching Loaded also tries to start
			// cines.
			RefreshSeriesInfo();
			if (sender.State == DocumentState.Loaded)
				StartCine();
		}

		/// <summary>
		/// Runs before the set is replaced: any rapid scroll is cancelled and this box's handlers
		/// leave the old set. The set's slot manager reference is cleared only while it still
		/// points at this box's manager, so one installed by another box is kept.
		/// </summary>
		protected override void OnDisplaySetChanging(DisplaySetDocumentViewModel currentView)
		{
			base.OnDisplaySetChanging(currentView);

			this._imageDocStartIdx = this._imageDocLastIdx = -1;

			if (currentView != null)
			{
				currentView.CollectionChanged -= OnDocumentCollectionChanged;
				currentView.DocumentChanged -= new DisplaySetDocumentViewModel.DocumentChangedHandler(OnDocumentChanged);
				currentView.PropertyChanged -= new PropertyChangedEventHandler(OnDocumentPropertyChanged);
				if (_hp != null && currentView.SlotManagerRef == this._hp.SlotManager)
				{
					currentView.SlotManagerRef = null;
				}
			}
		}

		/// <summary>
		/// Hooks the new set and refreshes. On the first set only, when the study has neither a
		/// closest modality nor a closest anatomical area match, a box outside a study form showing
		/// a modality that is not large-image takes the small-image default layout (the x2 variant
		/// on more than one monitor) if internal changes are allowed, and the tiles are rebuilt.
		/// The set then receives this box's slot manager.
		/// </summary>
		protected override void OnDisplaySetChanged(DisplaySetDocumentViewModel newView)
		{
			base.OnDisplaySetChanged(newView);

			if (newView != null)
			{
				newView.CollectionChanged += OnDocumentCollectionChanged;

				if (_useDefaultImageLayout)
				{
					if (newView.Parent != null && !newView.Parent.HasClosestModality && !newView.Parent.HasClosestAnatomicalArea)
					{
						ImageSlotManager slotManager = this._hp.SlotManager;
						if (this.StudyForm == null && !App.Instance.MainForm.IsLargeImageModality(newView.DocumentData.Modality))
						{
							if (this.AllowInternalChangesToLayoutSize)
							{
								slotManager.FromString(App.Instance.MainForm.NumMonitorsUsed > 1 ? ImageSlotManager.SMALL_IMAGE_DEFAULT_x2 : ImageSlotManager.SMALL_IMAGE_DEFAULT);
								DataContext.TileDimensions = slotManager.ActualDimensions;
							}
						}
						this._hp.CreateControls();
					}
					this._useDefaultImageLayout = false;
				}

				newView.DocumentChanged += new DisplaySetDocumentViewModel.DocumentChangedHandler(OnDocumentChanged);
				newView.PropertyChanged += new PropertyChangedEventHandler(OnDocumentPropertyChanged);
				newView.SlotManagerRef = this._hp.SlotManager;
			}
			RefreshSeriesInfo();
		}


		private void OnDocumentCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// this method specifically looks for an "Encapsulated Document" file being added
			// to a series. if present, we are going to change the viewer layout and message
			// strings to display the encapsulated document.
			if (e.NewItems != null)
			{
				// Only the first added item is examined: it must be an ImageDicomFileDocument
				// without pixel data whose encapsulated document module holds a document.
				if (e.NewItems.Count > 0)
				{
					ImageDicomFileDocument dicomFile = e.NewItems[0] as ImageDicomFileDocument;
					if (dicomFile != null)
					{
						EncapsulatedDocumentModuleIOD encapsulatedDocumentIOD = dicomFile.GetIOD<EncapsulatedDocumentModuleIOD>();
						ImagePixelModuleIOD imagePixelIOD = dicomFile.GetIOD<ImagePixelModuleIOD>();
						if (!imagePixelIOD.HasPixelData)
						{
							if (encapsulatedDocumentIOD != null)
							{
								if (encapsulatedDocumentIOD.EncapsulatedDocument != null)
								{
									// encapsulated document detected
									ImageBoxDefinitionViewModel dataContext = this.DataContext;
									if (dataContext != null)
									{
										// The data context's reformatting operation and layout
										// type are switched; what the new layout shows is left to
										// the data context's consumers.
										dataContext.ReformattingOperation = ImageBoxReformattingOperation.Doc;
										dataContext.LayoutType = ImageBoxLayoutType.EncapsulatedDocument;
									}
								}
							}
						}
					}
				}
			}
		}
		
		protected override void OnDisplaySetViewSettingsChanged(object sender, EventArgs e)
		{
			// Any view setting change repaints every tile together with its child controls.
			foreach (IHangingProtocolControl idc in this._hp.Controls)
			{
				(idc as ImageDisplayControl).Invalidate(true);
			}
		}


        /// <summary>
        /// Starts a drag by mode. The switch is skipped only when the image's model reports a load
        /// exception and the mode is not rapid scroll; each annotation mode also needs a document
        /// on the tile. Whatever the mode, the tile's parent becomes the active child afterwards.
        /// </summary>
        protected void OnDragOpBeginning(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            ImageControl ic = (ImageControl)sender;
            ImageControl.ImageDragMode mode = (ImageControl.ImageDragMode)e.Mode;

            if (ic.ImageView == null || ic.ImageView.DicomImage.Model == null || ic.ImageView.DicomImage.Model.LoadException == null || mode == ImageControl.ImageDragMode.RAPID_SCROLL)
            {
                switch (mode)
                {
                    case ImageControl.ImageDragMode.RAPID_SCROLL:
                        PauseAllCines();
                        if (DisplaySetDocument != null && DisplaySetDocument.ImageCount > 0)
                        {
                            // Rapid scroll pauses every cine and records the dragged tile's image
                            // index as both start and last, which makes IsScrolling true; an empty
                            // set leaves both at -1.
                            _imageDocStartIdx = _imageDocLastIdx = GetIndexFromReference(this.DisplaySetDocument.GetImageList(), ((ImageControl)sender).Document);
                        }
                        else
                        {
                            _imageDocStartIdx = _imageDocLastIdx = -1;
                        }
                        break;
					case ImageControl.ImageDragMode.ANNOTATE_CALCIUMSCORE:
						if (ic.Document != null)
						{
							AnnotationCalciumScore scoreAnnotation = CommandProcessor.AnnotationDragCalciumScore(ic, e, CommandProcessor.DragSubOp.DragBegin) as AnnotationCalciumScore;
							if (scoreAnnotation != null)
							{
								// The new calcium score annotation is tagged with the artery
								// chosen through ActiveScoringArtery.
								scoreAnnotation.Artery = this._activeScoringArtery;
							}
						}
						break;
                    case ImageControl.ImageDragMode.ANNOTATE_ROIPOLYGON:
                        if (ic.Document != null)
                            CommandProcessor.AnnotationDragRoiPolygon(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_ROICIRCLE:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateDragRoiCircle(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_ROIRECT:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateDragRoiRect(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_ROIELLIPSE:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateDragRoiEllipse(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_MEASURE:
						if (ic.Document != null)
							CommandProcessor.AnnotateMeasure(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_MEASUREPATH:
						if (ic.Document != null)
							CommandProcessor.AnnotateMeasurePath(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_MEASUREAREA:
						if (ic.Document != null)
							CommandProcessor.AnnotateMeasureArea(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_MEASUREGRAPH:
						if (ic.Document != null)
							CommandProcessor.AnnotateMeasureGraph(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
					case ImageControl.ImageDragMode.ANNOTATE_MEASUREVOLUME:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateMeasureVolume(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_PEN:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateDragPen(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_POLYGON:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateDragPolygon(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_CIRCLE:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateDragCircle(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_RECT:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateDragRect(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_ELLIPSE:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateDragEllipse(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_ARROW:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateDragArrow(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
					case ImageControl.ImageDragMode.ANNOTATE_EJECTIONFRACTION:
						if (ic.Document != null)
						{
							// A complete ejection fraction annotation keeps this drag for
							// threshold changes, handled in CompleteDragOp and OnDragOpEnded;
							// otherwise the stored annotation is released and a new one begins.
							if (_activeAnnotation != null && _activeAnnotation is AnnotationEjectionFraction && _activeAnnotation.Complete)
							{
								// ignore this click
							}
							else
							{
								_activeAnnotation = null;
								CommandProcessor.AnnotateDragEjectionFraction(sender, e, CommandProcessor.DragSubOp.DragBegin);
							}
						}
						break;
					case ImageControl.ImageDragMode.ANNOTATE_SPINE:
						if (ic.Document != null)
							CommandProcessor.AnnotateDragSpine(sender, e, CommandProcessor.DragSubOp.DragBegin);
						break;
                    case ImageControl.ImageDragMode.ANNOTATE_COBBANGLE:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateDragCobbAngle(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_MEASUREANGLE:
                        if (ic.Document != null)
                            CommandProcessor.AnnotateDragMeasureAngle(sender, e, CommandProcessor.DragSubOp.DragBegin);
                        break;
                    default:
                        break;
                }
            }

            // The tile's parent must be an ImageDisplayControl, otherwise the cast throws.
            this.ActiveChild = (ImageDisplayControl)ic.Parent;
        }

        /// <summary>
        /// Finishes a drag: window/level and zoom or pan are committed to the set when it applies
        /// settings to all, rapid scroll turns the distance scrolled into a page move, and
        /// annotation modes send DragEnd. Tiles without a document or image file return early, and
        /// a load error skips everything except rapid scroll. Exceptions get the mode attached and
        /// a report built before they are rethrown.
        /// </summary>
        protected void OnDragOpEnded(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            ImageControl ic = sender as ImageControl;
            if (ic == null || ic.Document == null)
                return;

            ImageControl.ImageDragMode mode = (ImageControl.ImageDragMode)e.Mode;
            // Each step tolerates a missing predecessor, so dicomFile is null when any link is
            // missing and the switch is skipped.
            IDicomImageView imageView = (ic.ImageView == null ? (IDicomImageView)(null) : ic.ImageView);
            ImageDicomFileDocumentViewModel dicomImage = (imageView == null ? (ImageDicomFileDocumentViewModel)(null) : imageView.DicomImage);
            ImageDicomFileDocument dicomFile = (dicomImage == null ? (ImageDicomFileDocument)(null) : dicomImage.Model);
            try
            {
                if (dicomFile != null && (dicomFile.LoadException == null || mode == ImageControl.ImageDragMode.RAPID_SCROLL))
                {
                    switch (mode)
                    {
                        case ImageControl.ImageDragMode.WINDOW_LEVEL:
                            SetImageWindowLevel((ImageDocumentViewModel)ic.Document);
							if (DragOpEnded != null) DragOpEnded(ic.Document, e);
                            break;
                        case ImageControl.ImageDragMode.ZOOM:
                        case ImageControl.ImageDragMode.PAN:
                            CommitZoom((ImageDocumentViewModel)ic.Document);
                            break;
                        case ImageControl.ImageDragMode.RAPID_SCROLL:
                            // False when a display set change during the scroll already reset both
                            // indices; cines still restart below.
                            if (IsScrolling)
                            {
                                int startIdx = _imageDocStartIdx;
                                // The page moves by the distance scrolled: first visible 10, start
                                // 12 and last 17 give a new first index of 15, so the dragged tile
                                // keeps showing the image it ended on.
                                int firstVisIdx = DisplaySetDocument.FirstVisibleImageIdx + (_imageDocLastIdx - _imageDocStartIdx);
                                _imageDocLastIdx = _imageDocStartIdx = -1;
                                int oldDocStartIdx = DisplaySetDocument.FirstVisibleImageIdx;
                                DisplaySetDocument.FirstVisibleImageIdx = firstVisIdx;
                                // Kick it because we don't want the tiles to change and we don't know if the event will fire.
                                if (oldDocStartIdx == DisplaySetDocument.FirstVisibleImageIdx)
                                {
                                    // The index did not change, e.g. when last equals start, so no
                                    // event reassigns the tiles and the dragged tile gets its
                                    // start image back by hand.
                                    ic.Document = DisplaySetDocument[startIdx];
                                }
                                // Other boxes are synced to the new first image only once the
                                // scroll has ended.
                                App.Instance.MainForm.SyncWithImage(DisplaySetDocument[DisplaySetDocument.FirstVisibleImageIdx], 0, false, null, this._hp.SlotManager);
                            }
                            // Restarts the cine of every tile, undoing the pause made when the
                            // scroll began, whether or not the scroll moved.
                            StartAllCines();
                            break;
						case ImageControl.ImageDragMode.ANNOTATE_CALCIUMSCORE:
							CommandProcessor.AnnotationDragCalciumScore(ic, e, CommandProcessor.DragSubOp.DragEnd);
							this.OnCalciumScoresChanged();
							break;
                        case ImageControl.ImageDragMode.ANNOTATE_ROIPOLYGON:
							CommandProcessor.AnnotationDragRoiPolygon(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_ROICIRCLE:
                            CommandProcessor.AnnotateDragRoiCircle(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_ROIRECT:
                            CommandProcessor.AnnotateDragRoiRect(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_ROIELLIPSE:
                            CommandProcessor.AnnotateDragRoiEllipse(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_MEASURE:
                            CommandProcessor.AnnotateMeasure(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_MEASUREPATH:
                            CommandProcessor.AnnotateMeasurePath(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_MEASUREAREA:
                            CommandProcessor.AnnotateMeasureArea(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_MEASUREGRAPH:
                            CommandProcessor.AnnotateMeasureGraph(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
						case ImageControl.ImageDragMode.ANNOTATE_MEASUREVOLUME:
                            CommandProcessor.AnnotateMeasureVolume(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_PEN:
                            CommandProcessor.AnnotateDragPen(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_POLYGON:
                            CommandProcessor.AnnotateDragPolygon(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_CIRCLE:
                            CommandProcessor.AnnotateDragCircle(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_RECT:
                            CommandProcessor.AnnotateDragRect(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_ELLIPSE:
                            CommandProcessor.AnnotateDragEllipse(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_ARROW:
                            CommandProcessor.AnnotateDragArrow(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
						case ImageControl.ImageDragMode.ANNOTATE_EJECTIONFRACTION:
							// With no complete ejection fraction annotation, the drag end finishes
							// one, keeps it for later threshold drags and reports it through
							// DragOpEnded; otherwise the drag only shifts the kept annotation's
							// thresholds by the drag deltas.
							if(_activeAnnotation == null || !(_activeAnnotation is AnnotationEjectionFraction) || !_activeAnnotation.Complete)
							{
								_activeAnnotation = CommandProcessor.AnnotateDragEjectionFraction(ic, e, CommandProcessor.DragSubOp.DragEnd);
								if (DragOpEnded != null) DragOpEnded(_activeAnnotation, e);
							}
							else if(_activeAnnotation is AnnotationEjectionFraction)
							{
								(_activeAnnotation as AnnotationEjectionFraction).AdjustThresholds(e.Deltas);
							}
							break;
						case ImageControl.ImageDragMode.ANNOTATE_SPINE:
							CommandProcessor.AnnotateDragSpine(ic, e, CommandProcessor.DragSubOp.DragEnd);
							break;
                        case ImageControl.ImageDragMode.ANNOTATE_COBBANGLE:
                            CommandProcessor.AnnotateDragCobbAngle(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        case ImageControl.ImageDragMode.ANNOTATE_MEASUREANGLE:
                            CommandProcessor.AnnotateDragMeasureAngle(ic, e, CommandProcessor.DragSubOp.DragEnd);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The mode is stored in the exception's Data so the report shows which drag
                // failed; throw without an operand keeps the original stack trace.
                ex.Data["Mode"] = mode.ToString();
                ex.CreateMeltavexExceptionReport(ic, dicomImage, dicomFile);
                throw;
            }
        }

        /// <summary>
        /// Handles each mouse move of a drag, once a display set and a tile document are present.
        /// </summary>
        protected void OnDragOpPerformed(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            ImageControl ic = sender as ImageControl;
            if (ic == null || DisplaySetDocument == null || ic.Document == null)
                return;
            CompleteDragOp(e, ic);
        }

		/// <summary>
		/// Signature for running ReloadImagesInList on a thread-pool thread through BeginInvoke.
		/// </summary>
		private delegate void ReloadImagesInListDelegate(List<ImageDocumentViewModel> list, ManualResetEvent cancelEvent);

        /// <summary>
        /// Move phase of a drag. Drag-drop mode starts an OLE drag of the tile's image or
        /// selection, rapid scroll swaps the tile's image, and annotation modes forward DragMove
        /// after flagging SomethingChanged. Exceptions are reported and logged, not rethrown as in
        /// OnDragOpEnded.
        /// </summary>
        private void CompleteDragOp(DicomImageControl.DragOpEventArgs e, ImageControl imageControl)
        {
            ImageControl ic = imageControl;

            try
            {
                switch ((ImageControl.ImageDragMode)e.Mode)
                {
                    case ImageControl.ImageDragMode.DRAG_DROP_IMAGES:
                        if (DisplaySetDocument.ImageCount > 0 && ic.Document != null)
                        {
                            // DragAndDropImages blocks inside DoDragDrop until the drop ends.
                            DragAndDropImages(ic);
                        }
                        break;
                    case ImageControl.ImageDragMode.RAPID_SCROLL:
                        if (ic.ImageView != null)
                        {
                            // When there is a huge number of images in series, the stateless mode, where the images are
                            // skipped n at a time, causes update problems since multiple images are to be shown. State seems
                            // to have been holding those images, and then only painting the last one on screen the second
                            // time around. The fix was to break it out of the state and draw all images necessary.
                            _accumulatedDragDelta += e.Deltas.Y;
                            // Steps happen once the summed delta reaches the sensitivity. With
                            // sensitivity 5, a delta of 23 gives 4, halved to 2 steps; a delta of
                            // 7 gives 1 step, not halved. The remainder is dropped because the sum
                            // resets to 0 after each step.
                            if (Math.Abs(_accumulatedDragDelta) >= App.Instance.Preferences.General.MouseScrollSensitivity)
                            {
                                int lastIdxOffset = _accumulatedDragDelta / App.Instance.Preferences.General.MouseScrollSensitivity;
                                if (Math.Abs(lastIdxOffset) > 1)
                                {
                                    lastIdxOffset = lastIdxOffset / 2;
                                }

                                _imageDocLastIdx += lastIdxOffset;

                                // Clamps into the set: a last index of 42 in a 40-image set
                                // becomes 39, and -2 becomes 0.
                                if (_imageDocLastIdx >= DisplaySetDocument.ImageCount)
                                {
                                    _imageDocLastIdx = DisplaySetDocument.ImageCount - 1;
                                }
                                else if (_imageDocLastIdx < 0)
                                {
                                    _imageDocLastIdx = 0;
                                }

                                // It's too late to set FirstVisibleImageIdx. If we reset it, it will move it after
                                // the image has already been updated, showing misaligned images. Just need something
                                // to drag it.
                                ic.Document = DisplaySetDocument[_imageDocLastIdx];
                                // Flags the move so the drag machinery knows the tile's content
                                // changed.
                                e.SomethingChanged = true;

                                // Other boxes follow on every step in single-slot mode, keyed by
                                // this tile's ID, so only their matching slot changes while the
                                // page stays put.
                                App.Instance.MainForm.SyncWithImage((ImageDocumentViewModel)ic.Document, ic.ID, true, null, this._hp.SlotManager);
								if (this.ImagesScrolled != null)
								{
									this.ImagesScrolled(this, EventArgs.Empty);
								}
                                _accumulatedDragDelta = 0;
                            }
                        }
                        break;
					case ImageControl.ImageDragMode.ANNOTATE_CALCIUMSCORE:
						if (ic.Document != null)
						{
							e.SomethingChanged = true;
							CommandProcessor.AnnotationDragCalciumScore(ic,e,CommandProcessor.DragSubOp.DragMove);
						}
						break;
                    case ImageControl.ImageDragMode.ANNOTATE_ROIPOLYGON:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
							CommandProcessor.AnnotationDragRoiPolygon(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_ROICIRCLE:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateDragRoiCircle(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_ROIRECT:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateDragRoiRect(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_ROIELLIPSE:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateDragRoiEllipse(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_MEASURE:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateMeasure(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_MEASUREPATH:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateMeasurePath(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_MEASUREAREA:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateMeasureArea(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_MEASUREGRAPH:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateMeasureGraph(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_MEASUREVOLUME:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateMeasureVolume(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_PEN:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateDragPen(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_POLYGON:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateDragPolygon(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_CIRCLE:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateDragCircle(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_RECT:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateDragRect(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_ELLIPSE:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateDragEllipse(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_ARROW:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateDragArrow(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
					case ImageControl.ImageDragMode.ANNOTATE_EJECTIONFRACTION:
						if (ic.Document != null)
						{
							if (_activeAnnotation == null || !(_activeAnnotation is AnnotationEjectionFraction) || !_activeAnnotation.Complete)
							{
								e.SomethingChanged = true;
								CommandProcessor.AnnotateDragEjectionFraction(ic, e, CommandProcessor.DragSubOp.DragMove);
							}
							else if (_activeAnnotation is AnnotationEjectionFraction)
							{
								e.SomethingChanged = true;
								(_activeAnnotation as AnnotationEjectionFraction).AdjustThresholds(e.Deltas);
							}
						}
						break;
					case ImageControl.ImageDragMode.ANNOTATE_SPINE:
						if (ic.Document != null)
						{
							e.SomethingChanged = true;
							CommandProcessor.AnnotateDragSpine(ic, e, CommandProcessor.DragSubOp.DragMove);
						}
						break;
                    case ImageControl.ImageDragMode.ANNOTATE_COBBANGLE:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateDragCobbAngle(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    case ImageControl.ImageDragMode.ANNOTATE_MEASUREANGLE:
                        if (ic.Document != null)
                        {
                            e.SomethingChanged = true;
                            CommandProcessor.AnnotateDragMeasureAngle(ic, e, CommandProcessor.DragSubOp.DragMove);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.CreateMeltavexExceptionReport(DisplaySetDocument);
                Logging.LogExceptionReport("TiledImageBox.CompleteDragDrop", ex);
            }
        }

        /// <summary>
        /// The lastDocument argument is the document the active tile showed before its change.
        /// </summary>
        protected void OnImageControlDocumentChanged(IHangingProtocolControl sender, DicomDocument lastDocument)
        {
			// only raise this event if the active control is the one
			// changing it's document. So switch the active control
			// first, then change it's document, and finally raise event.
			if (sender == this._activeChild && this.ActiveDocumentChanged != null)
			{
				this.ActiveDocumentChanged(this, lastDocument);
			}
        }

        protected void OnImageControlDragOver(object sender, DragEventArgs e)
        {
            // Tiles forward their drag events to the box, so a drop over a tile is handled like
            // one over the box.
            OnDragOver(e);
        }

        protected void OnImageControlDragDrop(object sender, DragEventArgs e)
        {
            OnDragDrop(e);
        }

        protected void OnImageControlMouseUp(object sender, MouseEventArgs e)
        {
            // A mouse-up on a tile makes it the active child; sender must be an
            // ImageDisplayControl.
            ActiveChild = (ImageDisplayControl)sender;
        }

        /// <summary>
        /// Fires 600 ms after the last RefreshSeriesInfo, refreshes once more and stops. Disabling
        /// after the refresh matters because RefreshSeriesInfo re-enables the timer, which would
        /// otherwise repeat.
        /// </summary>
        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            try
            {
                RefreshSeriesInfo();
                refreshTimer.Enabled = false;
            }
            catch (Exception ex)
            {
                ex.CreateMeltavexExceptionReport(sender);
                Logging.LogExceptionReport("TiledImageBox.OnRefreshTimerTick", ex);
            }
        }

		/// <summary>
		/// Keeps the protocol's rectangle equal to the client area and lays the tiles out again;
		/// failures are logged and a recovery message is shown rather than thrown out of the layout
		/// event.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			try
			{
				base.OnSizeChanged(e);
				if (_hp != null)
				{
					_hp.Rectangle = ClientRectangle;
					_hp.UpdateControls();
				}
			}
            catch (Exception ex)
            {
                ex.CreateMeltavexExceptionReport(_hp, e);
                Logging.LogExceptionReport("TiledImageBox.OnsizeChanged", ex);
                App.Instance.ShowMessage(Strings.Viewer_Error_Recovery, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

		private void OnToolPreferencesLoaded(object sender, EventArgs e)
		{
			// we don't have preferences loaded when a scope is created, so we neeed to override our current imagecontextmenu
			// after preferences are loaded.
			ChangeImageContextMenu(_currentModality);
		}

		/// <summary>
		/// TileDimensions holds columns as width and rows as height, so Size(3, 2) calls
		/// SetItemLayout(2, 3). ShowScale is copied to the display set, whose presence this branch
		/// requires, and the box is repainted.
		/// </summary>
		private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            switch (e.PropertyName)
            {
                case "TileDimensions":
                    this.SetItemLayout((uint)DataContext.TileDimensions.Height, (uint)DataContext.TileDimensions.Width);
                    break;
                case "ShowScale":
                    this.DisplaySetDocument.ShowScale = DataContext.ShowScale;
					this.Refresh();
                    break;
                default:
                    break;
            }
		}

		/// <summary>
		/// True once the set holds at least as many images as it expects, e.g. 20 of 24 gives
		/// false; handed to the protocol each time documents are assigned.
		/// </summary>
		private bool AreExpectedImagesLoaded
		{
			get
			{
				bool result = (this.DisplaySetDocument.ImageCount >= this.DisplaySetDocument.NumExpectedImages);
				return result;
			}
		}

		/// <summary>
		/// Order matters: the protocol must exist before SetItemLayout and OnSizeChanged, which
		/// both use _hp, and the property handler is attached only after the initial layout is
		/// applied. Smart layout is on only when the zoom type is NotDefined.
		/// </summary>
		protected override void InitializeDataContext(ImageBoxDefinitionViewModel dataContext)
		{
			RefreshSeriesInfo();

			_hp = new LegacyHangingProtocol(this, new ImageSlotManager(this));
			_hp.SlotManager.DoSmartLayout = (dataContext.ZoomType == ZoomType.NotDefined);
			_hp.ControlsFilled += new EventHandler(OnHPControlsFilled);
			this.SetItemLayout((uint)dataContext.TileDimensions.Height, (uint)dataContext.TileDimensions.Width);
			this.OnSizeChanged(EventArgs.Empty);

			dataContext.PropertyChanged += new PropertyChangedEventHandler(OnDataContextPropertyChanged);

			base.InitializeDataContext(dataContext);
		}

		/// <summary>
		/// Reverses InitializeDataContext. After _hp is null, members that use it without a check
		/// must not run until a new context is initialized.
		/// </summary>
		protected override void DeinitializeDataContext(ImageBoxDefinitionViewModel dataContext)
		{
			dataContext.PropertyChanged -= new PropertyChangedEventHandler(OnDataContextPropertyChanged);
			_hp.ClearAllDocuments();
			_hp.ControlsFilled -= new EventHandler(OnHPControlsFilled);
			_hp = null;
			base.DeinitializeDataContext(dataContext);
		}

        private void PauseAllCines()
        {
            foreach (Control c in Controls)
            {
                ImageDisplayControl ctrl = c as ImageDisplayControl;
                if (ctrl != null)
                    ctrl.PauseCine();
            }
        }

        private void StartAllCines()
        {
            foreach (Control c in Controls)
            {
                ImageDisplayControl ctrl = c as ImageDisplayControl;
                // RestartCine(false) resumes tiles after a rapid scroll; StartCine in the fill
                // path uses the data context's auto start flag instead.
                if (ctrl != null)
                    ctrl.RestartCine(false);
            }
        }

		/// <summary>
		/// Original toggles stretch, Tiled zooms to fit, Fill zooms to fill. A failed operation on
		/// a non-empty set shows the selection warning; without a display set nothing happens.
		/// </summary>
		private void ZoomImages(ImageBoxCommand command)
		{
			switch (command.Command)
			{
				case (uint)ImageBoxCommands.ZoomImagesOriginal:
					if (DisplaySetDocument == null) return;
					if (!DisplaySetDocument.PerformOperationOnImages(ImageDocumentViewModel.Operation.TOGGLE_STRETCH, null, false, false) && DisplaySetDocument.ImageCount > 0)
						StudyForm.ShowImageSelectionWarning();
					break;
				case (uint)ImageBoxCommands.ZoomImagesTiled:
					if (DisplaySetDocument == null) return;
					if (!DisplaySetDocument.PerformOperationOnImages(ImageDocumentViewModel.Operation.SET_ZOOM_TOFIT, null, false, false) && DisplaySetDocument.ImageCount > 0)
						StudyForm.ShowImageSelectionWarning();
					break;
				case (uint)ImageBoxCommands.ZoomImagesFill:
					if (DisplaySetDocument == null) return;
					if (!DisplaySetDocument.PerformOperationOnImages(ImageDocumentViewModel.Operation.SET_ZOOM_TOFILL, null, false, false) && DisplaySetDocument.ImageCount > 0)
						StudyForm.ShowImageSelectionWarning();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Rebuilds the menu when the changed modality is this box's or All. Items for the current
		/// modality come first; for a specific modality a separator and the All items follow. A box
		/// hosted by neither a FloatingSeriesForm nor a LightBox is left with an empty menu,
		/// because the study form supplies the click handler.
		/// </summary>
		private void ChangeImageContextMenu(Modality changingModality)
		{
			if (this._currentModality == changingModality || changingModality == Modality.All)
			{
				this._imageContextMenu = new ContextMenuStrip();
                this._imageContextMenu.DropShadowEnabled = false;
				LightBox studyForm = null;
				if (this.ParentForm is FloatingSeriesForm)
				{
					studyForm = (this.ParentForm as FloatingSeriesForm).StudyForm;
				}
				else if (this.ParentForm is LightBox)
				{
					studyForm = this.ParentForm as LightBox;
				}
				else
				{
					return;
				}			
				App.Instance.Preferences.Tool.AddItemsToImageControlContextMenu(this._currentModality, _imageContextMenu, new EventHandler(studyForm.OnToolStripItemClick));

                if (_currentModality != Modality.All)
                {
                    // add separator
                    ToolStripSeparator ts = new ToolStripSeparator();
                    ts.Tag = CustomToolbar.SEPARATOR_NAME;
                    _imageContextMenu.Items.Add(ts);
                    // add items for all modalities
                    App.Instance.Preferences.Tool.AddItemsToImageControlContextMenu(Modality.All, _imageContextMenu, new EventHandler(studyForm.OnToolStripItemClick));
                }
			}
		}

		private void ChooseItemLayout()
		{
			// Opens the chooser non-modally at the cursor, preset to the current grid; the choice
			// arrives later in OnFormatChosen.
			FormatChooserDialog fc = new FormatChooserDialog((int)DEFAULT_ITEMLAYOUT_MAX_ROWS, (int)DEFAULT_ITEMLAYOUT_MAX_COLUMNS);
            fc.Location = new Point(Cursor.Position.X, Cursor.Position.Y);
			fc.NumRows = this._hp.Dimensions.Height;
			fc.NumColumns = this._hp.Dimensions.Width;
			fc.FormatChosen += new EventHandler(OnFormatChosen);
			fc.Show();
		}

		private DragDropEffects ConstrainStudyDrag(StudyDocumentViewModel newDoc)
		{
            // Move when the main form accepts the study's dates for this study form, Copy
            // otherwise.
            if (App.Instance.MainForm.ValidateStudyDates(
				newDoc, this.StudyForm))
                return DragDropEffects.Move;
			return DragDropEffects.Copy;
		}

        protected override void Dispose(bool disposing)
        {
			if (disposing)
			{
				// Removes the constructor's three registrations; the display set's PropertyChanged
				// handler is removed here as well.
				App.Instance.Preferences.Tool.ContextMenusChanged -= new ToolPreferences.ContextMenusChangedHandler(ChangeImageContextMenu);
				App.Instance.Preferences.ToolPreferencesLoadedEvent -= new EventHandler(OnToolPreferencesLoaded);
				App.Instance.MainForm.ToolManager.UnregisterIHPParentControlForEvents(this);
				if (components != null)
					components.Dispose();
				if (this.DisplaySetDocument != null)
				{
					this.DisplaySetDocument.PropertyChanged -= OnDocumentPropertyChanged;
				}
			}
			base.Dispose(disposing);
        }

		/// <summary>
		/// Responds to a mouse drag where an image is moved to another position in the
		/// series (drag and drop).
		/// </summary>
		/// <param name="imageControl">The source imageControl that was used to
		/// initiate the drag.</param>
		private void DragAndDropImages(ImageControl imageControl)
		{
			if (imageControl == null)
				throw new ArgumentNullException(Strings.R_TiledImageBox0001);

			ImageDocumentViewModel imageDoc = (imageControl.Document as ImageDocumentViewModel);

			// use viewmodel class to control drag and drop
			// this is how we are able to replace drag and drop of the whole series with drag and drop of individual dicom images
			DragDropData ddvm = null;


			// A selected dragged image carries every selected image of the set, in set order, as a
			// list; an unselected one is dragged alone even when other images are selected.
			if (imageDoc.IsSelected)
			{

				List<ImageDocumentViewModel> list = new List<ImageDocumentViewModel>();
				foreach (ImageDocumentViewModel doc in DisplaySetDocument)
				{
					if (doc.IsSelected)
					{
						list.Add(doc);
					}
				}
				ddvm = new DragDropData(list);
			}
			else
			{
				ddvm = new DragDropData(imageDoc);
			}

			// DoDragDrop blocks until the drop ends. A Move result from a key-image or aggregate
			// set means the images went to another set, so they are removed here: key images
			// through the study form, aggregate images from the set. Reorders within the same set
			// come back as None and skip this.
			if (DoDragDrop(ddvm, DragDropEffects.Copy | DragDropEffects.Move) == DragDropEffects.Move)
			{
				if (DisplaySetDocument.DocumentData.IsKeyImages || DisplaySetDocument.IsAggregate)
				{
					// we are in "drag and drop multiple images mode"
					// remove images from whatever displayset the images were moved to
					List<ImageDocumentViewModel> doc = null;
					if (ddvm.GetData<List<ImageDocumentViewModel>>() != null)
					{
						doc = ddvm.GetData<List<ImageDocumentViewModel>>();
					}
					else
					{
						doc = new List<ImageDocumentViewModel>() { imageDoc };
					}

					if (DisplaySetDocument.DocumentData.IsKeyImages)
					{
						// remove from original displayset
						if (this.StudyForm != null)
						{
							this.StudyForm.RemoveFromKeyImages(doc);
						}
					}
					else // aggregate series
					{
						// remove from original displayset
                        DisplaySetDocument.RemoveImages(doc);
					}
				}
			}
		}

        
		/// <summary>
		/// Returns the index of the first matching reference
		/// in an array.
		/// </summary>
		/// <remarks>
		/// This method will be less efficient on large arrays, but 
		/// slightly more efficient on smaller arrays.
		/// </remarks>
		private int GetIndexFromReference(object[] array, object reference)
		{
			int result = -1;

			for (int i = 0; i < array.Length; ++i)
			{
				// Compares references, not values, because the elements are typed as object; an
				// absent reference or an empty array gives -1.
				if (array[i] == reference)
				{
					result = i;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The timer interval matches the 600 ms that RefreshSeriesInfo sets each time it restarts
		/// the timer.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TiledImageBox));
			this.refreshTimer = new System.Windows.Forms.Timer(this.components);
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// refreshTimer
			// 
			this.refreshTimer.Interval = 600;
			this.refreshTimer.Tick += new System.EventHandler(this.OnRefreshTimerTick);
			// 
			// TiledImageBox
			// 
			this.Name = "TiledImageBox";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Treats every key as an input key, so arrow, Tab and similar keys reach the box's key
			// handlers instead of moving focus.
			return true;
		}  

        /// <summary>
        /// Central redraw: updates the study title and, unless a rapid scroll is running, gives the
        /// protocol the first visible image's size and reassigns every document from
        /// FirstVisibleImageIdx. A missing, disposed or empty set clears the tiles. Each call
        /// restarts the 600 ms timer, so one more refresh follows the last call; errors are logged,
        /// not thrown.
        /// </summary>
        private void RefreshSeriesInfo()
        {
            if (DisplaySetDocument == null)
            {
                if (_hp != null)
                {
                    _hp.ClearAllDocuments();
                }
                return;
            }

            try
            {
                if (this.StudyForm != null)
                {
                    StudyForm.RefreshStudyTitle();
                }

                if (DisplaySetDocument != null && !DisplaySetDocument.IsDisposed && DisplaySetDocument.ImageCount > 0)
                {
                    if (!this.IsScrolling)
                    { // Otherwise, when the timer fires, rapid scrolling will be disabled.
                        ImageDocumentViewModel firstImageDoc = DisplaySetDocument[DisplaySetDocument.FirstVisibleImageIdx];
                        if (firstImageDoc.ImageView != null && firstImageDoc.ImageView.DicomImage != null)
                        {
                            ImageDicomFileDocumentViewModel firstDoc = firstImageDoc.ImageView.DicomImage;
                            _hp.ImageSize = new Size(firstDoc.Width, firstDoc.Height);
                            _hp.AssignDocumentsToControls(new ArrayList(DisplaySetDocument.GetImageList()), DisplaySetDocument.FirstVisibleImageIdx, AreExpectedImagesLoaded);
                        }
                    }
                }
                else if (_hp != null)
                {
                    _hp.ClearAllDocuments();
                }

                if (refreshTimer != null)
                {
                    refreshTimer.Enabled = false;
                    refreshTimer.Interval = 600;
                    refreshTimer.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                ex.CreateMeltavexExceptionReport(this._hp, DisplaySetDocument);
                Logging.LogExceptionReport("TiledImageBox.RefreshSeriesInfo", ex);
            }
        }

        /// <summary>
        /// Checks to see if any images in the displayset need to be reloaded.  If so
        /// it reloads them.
        /// </summary>
        /// <returns></returns>
        private void ReloadImagesInList(List<ImageDocumentViewModel> list, ManualResetEvent cancelEvent)
        {
            // Has anything changed since the last check?
            lock (list)
            {
                // True when the set does not apply settings to all and only part of it is
                // reloaded; each reloaded image then recalculates its own window/level.
                bool changedSlope1 = (!DisplaySetDocument.ApplyToAll && (list.Count != DisplaySetDocument.ImageCount));
                // For CT images when only a few images are displayed, we ignore global window
                // level from the display set. Instead, the image overrides local window level
                // as soon as it changes it. We do this by resetting all images in this case.
                if ((!changedSlope1) && (list.Count != DisplaySetDocument.ImageCount))
                {
                    foreach (ImageDocumentViewModel image in DisplaySetDocument)
                    {
                        if (!list.Contains(image))
                        {
                            var testImage = image.ImageView;
                            break;
                        }
                    }
                }
                // The cancel event is tested before each image, WaitOne(0) returning at once. Each
                // image is detached from the tile showing it, reloaded with any unfinished
                // annotation dropped, and reattached so the tile takes the new data.
                foreach (ImageDocumentViewModel imageDoc in list)
                {
                    if (cancelEvent.WaitOne(0, false))
                        break;
                    // Finds the tile showing this image by reference; FirstOrDefault gives null
                    // when the image is off the page.
                    IHangingProtocolControl c = _hp.Controls.FirstOrDefault<IHangingProtocolControl>(delegate(IHangingProtocolControl inner) { return inner.Document == imageDoc; });
                    if (c != null)
                    {
                        c.Document = null;
                    }
                    imageDoc.ImageView.AnnotationInProgress = null;
                    imageDoc.Reload();
                    if (c != null)
                    {
                        c.Document = imageDoc;
                    }
                    if (changedSlope1)
                        imageDoc.ImageView.CalculateWindowLevel(true);
                }
                // When the whole set was reloaded, the middle image, index ImageCount / 2 such as
                // 10 of 21, recalculates its window/level and that width and center are applied to
                // every image.
                if (list.Count == DisplaySetDocument.ImageCount)
                {
                    // Make sure that all unique images have new slope/intercept values. 
                    // Needed because we do a check for slope/intercept in ImageBox to determine
                    // if we calculate common wl.
                    int middleSlopeImageIdx = DisplaySetDocument.ImageCount / 2;
                    if (middleSlopeImageIdx >= 0)
                    {
                        DisplaySetDocument[middleSlopeImageIdx].ImageView.CalculateWindowLevel(true);
                        DisplaySetDocument.SetImageWindowLevel(DisplaySetDocument[middleSlopeImageIdx].ImageView.WindowWidth,
                            DisplaySetDocument[middleSlopeImageIdx].ImageView.WindowCenter,
                            true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Prompts to make sure user wants to reload, and if yes, reloads the images.
        /// </summary>
        private void ReloadSelectedImages(string message)
        {
            // Without a display set nothing is reloaded and no prompt is shown.
            if (DisplaySetDocument == null) return;

            // make sure we have a valid subtraction frame
            DisplaySetDocument.ReinsertSubtractionReferenceFrame();

            List<ImageDocumentViewModel> list = DisplaySetDocument.SelectedImageDocuments;

            // Only the first selected image's frame count is read; a multi-frame first image
            // widens the reload to the whole set, as does an empty selection.
            int numberOfFrames = 1;
            if (list.Count > 0)
            {
                list[0].ImageView.DicomImage.GetInteger(ImageDicomFileDocumentViewModel.Tag.NUMBER_OF_FRAMES, ref numberOfFrames);
            }

            // Reload the whole series when nothing is selected.
            if (list.Count == 0 || numberOfFrames > 1)
            {
                list.Clear();
                ImageDocumentViewModel[] images = DisplaySetDocument.GetImageList();
                if (images != null)
                {
                    foreach (ImageDocumentViewModel image in images)
                    {
                        list.Add(image);
                    }
                }
            }

            // Let's ask if the user intentionally wants to reload the image(s) or if they accidently
            // double-clicked and meant to do something else.
            if (string.IsNullOrEmpty(message))
            {
                // A caller's message replaces the default, which is formatted with the number of
                // images to reload.
                message = string.Format(Strings.SeriesControl0004, list.Count);
            }

            // Any answer other than Yes cancels before the cursor is changed or cines paused.
            if (DialogResult.Yes != MessageBox.Show(this, message, Strings.SeriesControl0010, MessageBoxButtons.YesNo))
            {
                return;
            }

            // We want to change the cursor to an hour-glass during the reloading process
            // so the user will know the image is not yet ready for interaction.
            Cursor oldCursor;
            oldCursor = App.Instance.MainForm.Cursor;
            App.Instance.MainForm.Cursor = Cursors.WaitCursor;
            try
            {
                // Pause cines so that no images are reloaded while we're reloading and updating the series object
                // in memory.
                PauseAllCines();

                ReloadImagesInListDelegate call = this.ReloadImagesInList;
                ManualResetEvent cancelEvent = new ManualResetEvent(false);
                // The reload runs on another thread. After up to one second a still-running reload
                // shows a cancel dialog built on its wait handle; if it is still running after the
                // dialog, cancellation is signalled, the method waits for the worker to stop and
                // returns without EndInvoke.
                IAsyncResult res = call.BeginInvoke(list, cancelEvent, null, null);
                res.AsyncWaitHandle.WaitOne(1000, false);
                if (!res.IsCompleted)
                {
                    AsyncCancelForm form = new AsyncCancelForm(Strings.R_SeriesControl0011, Strings.R_SeriesControl0012, res.AsyncWaitHandle);
                    form.ShowDialog(this);
                    form.Dispose();
                }

                if (!res.IsCompleted)
                {
                    cancelEvent.Set();
                    res.AsyncWaitHandle.WaitOne();
                    return;
                }

                call.EndInvoke(res);
            }
            finally
            {
                // The finally block refreshes the tiles and restores the cursor on every exit,
                // including the cancel return.
                RefreshSeriesInfo();
                // Return cursor to the way it was before.
                App.Instance.MainForm.Cursor = oldCursor;
            }
        }

        /// <summary>
        /// Makes the active tile's image the only selected one, records it as the range anchor,
        /// tells listeners and refreshes borders. ActiveChild may activate the first tile here if
        /// none was active.
        /// </summary>
        private void SelectActiveChild()
        {
            if (DisplaySetDocument == null || DisplaySetDocument.ImageCount == 0)
                return;

            ImageDocumentViewModel imageDoc = (ImageDocumentViewModel)ActiveChild.Document;
            if (imageDoc == null)
                return;

            // Select image but deselect all others
            foreach (ImageDocumentViewModel doc in DisplaySetDocument)
            {
                if (doc == imageDoc)
                {
                    doc.IsSelected = true;
                }
                else
                {
                    doc.IsSelected = false;
                }
            }
            // Remember the last selected image doc.
            _lastSelectedImageDoc = imageDoc;
            // Call event subscribers.
            if (ImageSelectionChanged != null)
                ImageSelectionChanged(this, EventArgs.Empty);
            // Update image control border highlights.
            RefreshSeriesInfo();
        }

        /// <summary>
        /// Selects the active image and all images between active child and the last
        /// selected image DisplaySetDocument.
        /// </summary>
        private void SelectFromLastSelectedChild()
        {
            if (DisplaySetDocument == null || DisplaySetDocument.ImageCount == 0)
                return;

            ImageDocumentViewModel imageDoc = (ImageDocumentViewModel)ActiveChild.Document;
            if (imageDoc == null)
                return;

            // Select image and all others between selected image and last selected image.
            bool startSelecting = false;
            // Walks the set in order and starts selecting at whichever of the active image and the
            // anchor comes first, stopping after the other: anchor at 3 and active at 7 select 3
            // to 7. Images outside the range keep their state. With no anchor, a vanished anchor
            // or the anchor equal to the active image, selection runs from the active image to the
            // end.
            foreach (ImageDocumentViewModel doc in DisplaySetDocument)
            {
                if (doc == imageDoc || doc == _lastSelectedImageDoc)
                {
                    if (startSelecting == true)
                    {
                        // Select this image and stop selecting.
                        doc.IsSelected = true;
                        break;
                    }
                    else
                    {
                        startSelecting = true;
                    }
                }
                if (startSelecting == true)
                {
                    doc.IsSelected = true;
                }
            }
            // Remember the last selected image doc.
            _lastSelectedImageDoc = imageDoc;
            // Call event subscribers.
            if (ImageSelectionChanged != null)
                ImageSelectionChanged(this, EventArgs.Empty);
            // Update image control border highlights.
            RefreshSeriesInfo();
        }

        /// <summary>
        /// Causes SourceRect to be updated and unified for a given image
        /// and all of its synchronized images.
        /// </summary>
        private void SetImageSourceRect(ImageDocumentViewModel imageDoc)
        {

            // Only a set that applies settings to all receives this image's source rectangle.
            if (this.DisplaySetDocument.ApplyToAll)
            {
                this.DisplaySetDocument.SetSourceRect(imageDoc, false);
            }
        }

        /// <summary>
        /// Sets the window/level of the current image or all images
        /// after prompting the user to confirm the settings.
        /// </summary>
        private void SetImageWindowLevel(bool forceAll, bool userDidIt)
        {
            DisplaySetDocumentViewModel displaySetDoc = DisplaySetDocument;
            IHangingProtocolControl _hpc = this.ActiveChild;

            if ((displaySetDoc != null) &&
                (_hpc != null) && (_hpc.Document != null))
            {
                // Show dialog for entering window/level properties.
                SetWindowLevelDialog dlg = new SetWindowLevelDialog();
                dlg.Location = new Point(Cursor.Position.X, Cursor.Position.Y);
                ImageDocumentViewModel activeImageDoc = (ImageDocumentViewModel)_hpc.Document;
                dlg.Window = activeImageDoc.ImageView.WindowWidth;
                dlg.Level = activeImageDoc.ImageView.WindowCenter;

                // The dialog opens at the cursor prefilled with the active image's width and
                // center; only OK applies the entered values through the set.
                if (DialogResult.OK == dlg.ShowDialog(StudyForm))
                {
                    // Set window/level.
                    displaySetDoc.SetImageWindowLevel(dlg.Window, dlg.Level, forceAll, userDidIt);
                }
            }
            else
            {
                // Reached without a display set or without an active image, so the selection
                // warning is shown.
                StudyForm.ShowImageSelectionWarning();
            }
        }

        /// <summary>
        /// Sets the window/level of the current image or all images
        /// without prompting the user.
        /// </summary>
        private void SetImageWindowLevel(int window, int level, bool forceAll, bool userDidIt)
        {
            DisplaySetDocumentViewModel displaySetDoc = DisplaySetDocument;
            if (displaySetDoc != null)
            {
                // Without a display set the values are dropped.
                displaySetDoc.SetImageWindowLevel(window, level, forceAll, userDidIt);
            }
        }

        /// <summary>
        /// Sets the window/level for the specified document.
        /// </summary>
        /// <summary>
        /// When the series applies settings to all its images, the zoom just made on one image is
        /// kept for the series and given to every image; otherwise the image keeps it alone.
        /// </summary>
        private void CommitZoom(ImageDocumentViewModel imageDoc)
        {
            if (this.DisplaySetDocument != null && this.DisplaySetDocument.ApplyToAll)
            {
                // The set's stored zoom takes this image's type, level and center, then
                // SET_ZOOM_LEVEL runs with this image as the reference; a set that does not apply
                // to all keeps the zoom on this image alone.
                this.DisplaySetDocument.SetZoom(new Meltavex.Pacs.ViewerDicomImaging.ZoomProperties { Type = imageDoc.ImageView.ZoomType, Level = imageDoc.ImageView.ZoomLevel, Center = imageDoc.ImageView.ZoomCenter });
                this.DisplaySetDocument.PerformOperationOnImages(ImageDocumentViewModel.Operation.SET_ZOOM_LEVEL, imageDoc, false, false);
            }
        }

        protected void OnActionButtonClicked(object sender, ActionButtonClickEventArgs e)
        {
            // Re-raises a tile's action button click with the tile as sender.
            if (ActionButtonClicked != null)
                ActionButtonClicked(sender, e);
        }

        /// <summary>
        /// After a window/level drag, copies this image's values to the set when it applies
        /// settings to all, except in key-image sets.
        /// </summary>
        private void SetImageWindowLevel(ImageDocumentViewModel imageDoc)
        {

            if (this.DisplaySetDocument != null &&
                this.DisplaySetDocument.ApplyToAll &&
                !this.DisplaySetDocument.DocumentData.IsKeyImages)
            {
                this.DisplaySetDocument.SetWindowLevel(imageDoc, false, true);
            }
        }

        /// <summary>
        /// Size takes columns as width and rows as height. FirstVisibleImageIdx is then assigned
        /// its own value, passing it through the set's setter again under the new grid.
        /// </summary>
        protected virtual void SetItemLayout(uint rows, uint columns)
        {
            _hp.Dimensions = new Size((int)columns, (int)rows);
            _hp.UpdateControls();

			if (DisplaySetDocument != null)
				DisplaySetDocument.FirstVisibleImageIdx = DisplaySetDocument.FirstVisibleImageIdx;
        }

        private void SetSyncWithSeries(DisplaySetDocumentViewModel otherSeries)
        {
            if (DisplaySetDocument == null)
                return;
            // Without a display set the request is ignored.
            DisplaySetDocument.SetSyncWithSeries(otherSeries);
        }

        private void ShowContextMenu()
        {
            Modality m = CurrentModality;
            // The menu is rebuilt only when absent or when the modality changed; a menu without
            // items is not shown.
            if (_imageContextMenu == null || _currentModality != m)
            {
                _currentModality = m;
                ChangeImageContextMenu(m);
            }

            if (_imageContextMenu.Items.Count > 0)
            {
                _imageContextMenu.Show(Control.MousePosition);
            }
        }

        /// <summary>
        /// Static, so shared by every box in the process: the first request calls Show, later ones
        /// unhide the existing menu.
        /// </summary>
        private static bool _OrbitalMenuFirstShown = false;

        /// <summary>
        /// Sends the current orbital mode to the menu and, in mode 1, also the modality name, which
        /// may be All, then shows it at the mouse position in screen coordinates as a WPF point.
        /// _currentModality changes only for a specific modality.
        /// </summary>
        private void ShowOrbitalMenu()
        {
            OrbitalIncomingMediator.Instance.NotifyColleagues(OrbitalIncomingMessages.OnModeChanged,
                App.Instance.Preferences.OrbitalMenuPrefs.Mode);
            System.Windows.Point position = new System.Windows.Point(Control.MousePosition.X, Control.MousePosition.Y);
            Modality m = CurrentModality;
            if (_currentModality != m && m != Modality.All)
            {
                _currentModality = m;
            }

            if (App.Instance.Preferences.OrbitalMenuPrefs.Mode == 1)
            {
                OrbitalIncomingMediator.Instance.NotifyColleagues(OrbitalIncomingMessages.OnModalityChanged, m.ToString());
            }

            if (!_OrbitalMenuFirstShown)
            {
                App.Instance.OrbitalMenu.Show(position);
                _OrbitalMenuFirstShown = true;
            }
            else
            {
                App.Instance.OrbitalMenu.UnhideOrbitalMenu(position);
            }
        }

        /// <summary>
        /// Used by the SubtractReference command; the empty name makes the subtraction happen in
        /// place.
        /// </summary>
        private void SubtractImage(ImageDocumentViewModel document)
        {
            SubtractImage(document, "");
        }

        /// <summary>
        /// From another thread it runs itself on the UI thread and waits for the result. It needs a
        /// grayscale reference from this series, no existing subtraction reference and at least two
        /// images, otherwise null. Without a name the current set is subtracted in place, with one
        /// a copied series; every image is subtracted against the reference, and tiles are
        /// refreshed. On error the in-place case offers a reload.
        /// </summary>
        public DisplaySetDocumentViewModel SubtractImage(ImageDocumentViewModel document, string newSeriesName)
        {
            if (base.InvokeRequired)
            {
                SubtractImageDelegate call = this.SubtractImage;
                // BeginInvoke followed by WaitOne blocks the calling thread until the UI thread
                // finishes; EndInvoke then yields the series.
                IAsyncResult ar = this.BeginInvoke(call, new object[] { document, newSeriesName });
                ar.AsyncWaitHandle.WaitOne();
                return this.EndInvoke(ar) as DisplaySetDocumentViewModel;
            }

            // The permission check comes before any argument check.
            App.Instance.Authorize(NovaPacsPermission.UseDynamicImageProcessing);
            if ((document == null) || (this.DisplaySetDocument == null) ||
                (this.DisplaySetDocument.DocumentData.SeriesInstanceUID != document.Parent.DocumentData.SeriesInstanceUID) ||
                (this.DisplaySetDocument.SubtractionReferenceFrame != null) ||
                (this.DisplaySetDocument.ImageCount < 2))
            {
                return null;
            }
            if (document.ImageView.DicomImage.IsColorImage)
            {
                App.Instance.
                    ShowWarning(document.Parent.Parent.Model.DocumentData.Datasource,
                        Strings.SeriesControl0002, document == null ? (Logging.Context)null : document.GetContext());
                return null;
            }
            bool subtractionVolume = false;
            if (!string.IsNullOrEmpty(newSeriesName))
                subtractionVolume = true;

            // show a wait cursor while the image is subtracting.
            Cursor oldCursor = App.Instance.MainForm.Cursor;
            App.Instance.MainForm.Cursor = Cursors.WaitCursor;
            DisplaySetDocumentViewModel subtractedSeries = null;
            try
            {
                // In place the current set is changed; with a name CopyDisplaySet first builds a
                // new series in the active study.
                if (subtractionVolume == false)
                    subtractedSeries = this.DisplaySetDocument;
                else
                    subtractedSeries = this.CopyDisplaySet(this.DisplaySetDocument, newSeriesName);

                subtractedSeries.SubtractionReferenceFrame = document;
                subtractedSeries.PerformOperationOnImages(ImageDocumentViewModel.Operation.SUBTRACT, document, true, false);
                // Clear subtraction series because it will be the same image as 
                // base/reference series.

                ImageDocumentViewModel imageDoc2 = null;
                foreach (ImageDocumentViewModel doc in subtractedSeries)
                {
                    if (doc != document && imageDoc2 == null)
                    {
                        imageDoc2 = doc;
                        break;
                    }
                }
                if (imageDoc2 != null)
                {
                    // Fixed center 1 and width 143 are set on the first image other than the
                    // reference and then applied to the whole series.
                    imageDoc2.ImageView.WindowCenter = 1;
                    imageDoc2.ImageView.WindowWidth = 143;
                    subtractedSeries.SetImageWindowLevel(imageDoc2.ImageView.WindowWidth, imageDoc2.ImageView.WindowCenter, true, true);
                }

                // FirstVisibleImageIdx is assigned its own value before tiles are cleared,
                // reassigned and refreshed.
                subtractedSeries.FirstVisibleImageIdx = subtractedSeries.FirstVisibleImageIdx;
                UpdateControls();
                RefreshSeriesInfo();
            }
            catch (System.Exception exc)
            {
                App.Instance.ShowError(document.Parent.Parent.Model.DocumentData.Datasource,
                    Strings.SeriesControl0003, document == null ? (Logging.Context)null : document.GetContext(), exc);
                // Restore cursor to the way it was before.
                App.Instance.MainForm.Cursor = oldCursor;
                // Reload so the image doesn't look bad. Cursor could be changing the same time the popup
                // asks if you want to reload, so change the cursor back again.
                if (!subtractionVolume)
                    ReloadSelectedImages(Strings.R_TiledImageBox0005);
                return subtractedSeries;
            }
            finally
            {
                // Restore cursor to the way it was before.
                App.Instance.MainForm.Cursor = oldCursor;
            }

            return subtractedSeries;
        }

		/// <summary>
		/// For each subseries from the iterator, the image at the selected time, or the first one,
		/// is subtracted from every other image there. With a name, each other image is first
		/// copied into a new series created on first use and added to the active study; without
		/// one, images change in place and the current set is returned. Progress is reported per
		/// subseries.
		/// </summary>
		public DisplaySetDocumentViewModel SubtractBySliceLocation(ImageDocumentViewModel document, string newSeriesName, SubseriesIterator iterator, BackgroundWorker thread)
		{
			App.Instance.Authorize(NovaPacsPermission.UseDynamicImageProcessing);
			if ((document == null) || (this.DisplaySetDocument == null) ||
				(this.DisplaySetDocument.DocumentData.SeriesInstanceUID != document.Parent.DocumentData.SeriesInstanceUID) ||
				(this.DisplaySetDocument.SubtractionReferenceFrame != null) ||
				(this.DisplaySetDocument.ImageCount < 2))
			{
				return null;
			}
			if (document.ImageView.DicomImage.IsColorImage)
			{
				App.Instance.
					ShowWarning(document.Parent.Parent.Model.DocumentData.Datasource,
						Strings.SeriesControl0002, document == null ? (Logging.Context)null : document.GetContext());
				return null;
			}

			bool subtractionVolume = (!string.IsNullOrEmpty(newSeriesName));
			DisplaySetDocumentViewModel subtractedSeries = this.DisplaySetDocument;
			// One new series UID and one instance counter are shared by every copy made in this
			// run, so copies number 1, 2, 3 across subseries.
			string uid = DicomDataset.GenerateUID();
			int instanceNum = 1;

			// show a wait cursor while the image is subtracting.
			Cursor oldCursor = App.Instance.MainForm.Cursor;
			App.Instance.MainForm.Cursor = Cursors.WaitCursor;
			for (int j = 0; j < iterator.SubseriesCount; j++)
			{
				List<ImageDocumentViewModel> subseries = iterator.GetSubseries(j);

				ImageDocumentViewModel subtracted = subseries[0];
				foreach (ImageDocumentViewModel image in subseries)
				{
					if (iterator.IsSelectedTime(image))
					{
						subtracted = image;
						break;
					}
					if (thread.CancellationPending) break;
				}

				foreach (ImageDocumentViewModel subtractor in subseries)
				{
					if (subtractor != subtracted)
					{
						ImageDocumentViewModel imageDocument = subtractor;
						if (subtractionVolume)
						{
							ImageDicomFileDocumentViewModel newImage = this.CopyImage(subtractor.ImageView.DicomImage, subtractor.FrameNumber, newSeriesName, uid, instanceNum++);
							// The new series is built from the first copy's DICOM file and added
							// to the active study; later copies reuse it because subtractedSeries
							// no longer equals the current set.
							if (subtractedSeries == this.DisplaySetDocument)
							{
								subtractedSeries = new DisplaySetDocumentViewModel(this.DisplaySetDocument.Parent, new Meltavex.Libraries.Dicom.DicomFile(newImage.Model.DicomFile, Meltavex.Dicom.RequiredTags.None, false, false));
								CommandProcessor.ActiveLightBox.ActiveStudy.AddSeries(subtractedSeries);
							}
							imageDocument = new ImageDocumentViewModel(subtractedSeries, newImage);
							imageDocument.ImageView.WindowCenter = subtractor.ImageView.WindowCenter;
							imageDocument.ImageView.WindowWidth = subtractor.ImageView.WindowWidth;
							imageDocument.ImageView.Inverted = subtractor.ImageView.Inverted;
							subtractedSeries.AddImage(imageDocument);
							imageDocument.IsDirty = true;
							subtractedSeries.IsDirty = true;
						}
						// In place, imageDocument is the source image itself.
						imageDocument.PerformOperation(ImageDocumentViewModel.Operation.SUBTRACT, subtracted);
					}
				}
				// Progress is a whole percent of subseries done: 3 of 8 gives 37.
				thread.ReportProgress(100 * (j + 1) / iterator.SubseriesCount);
				if(thread.CancellationPending)break;
			}
			// Restore cursor to the way it was before.
			App.Instance.MainForm.Cursor = oldCursor;
			return subtractedSeries;
		}

		/// <summary>
		/// Makes one image per subseries: a copy of its first image, placed in a new series added
		/// to the active study, whose pixels become the MAXIMUM over all images of that subseries.
		/// The copies share one new series UID and number from 1.
		/// </summary>
		public DisplaySetDocumentViewModel SubtractToFindMaxSlope(ImageDocumentViewModel document, string newSeriesName, SubseriesIterator iterator, BackgroundWorker thread)
		{
			App.Instance.Authorize(NovaPacsPermission.UseDynamicImageProcessing);
			if ((document == null) || (this.DisplaySetDocument == null) ||
				(this.DisplaySetDocument.DocumentData.SeriesInstanceUID != document.Parent.DocumentData.SeriesInstanceUID) ||
				(this.DisplaySetDocument.SubtractionReferenceFrame != null) ||
				(this.DisplaySetDocument.ImageCount < 2))
			{
				return null;
			}
			if (document.ImageView.DicomImage.IsColorImage)
			{
				App.Instance.
					ShowWarning(document.Parent.Parent.Model.DocumentData.Datasource,
						Strings.SeriesControl0002, document == null ? (Logging.Context)null : document.GetContext());
				return null;
			}

			// show a wait cursor while the image is subtracting.
			Cursor oldCursor = App.Instance.MainForm.Cursor;
			App.Instance.MainForm.Cursor = Cursors.WaitCursor;

			StudyDocumentViewModel study = CommandProcessor.ActiveLightBox.ActiveStudy;
			string uid = DicomDataset.GenerateUID();
			int instanceNum = 1;
			DisplaySetDocumentViewModel subtractedSeries = null;

			for (int j = 0; j < iterator.SubseriesCount; j++)
			{
				List<ImageDocumentViewModel> subseries = iterator.GetSubseries(j);

				ImageDocumentViewModel source = subseries[0];
				ImageDicomFileDocumentViewModel newImage = this.CopyImage(source.ImageView.DicomImage, source.FrameNumber, newSeriesName, uid, instanceNum++);
				if (subtractedSeries == null)
				{
					subtractedSeries = new DisplaySetDocumentViewModel(this.DisplaySetDocument.Parent, new Meltavex.Libraries.Dicom.DicomFile(newImage.Model.DicomFile, Meltavex.Dicom.RequiredTags.None, false, false));
					study.AddSeries(subtractedSeries);
				}
				ImageDocumentViewModel imageDoc = new ImageDocumentViewModel(subtractedSeries, newImage);
				imageDoc.ImageView.WindowCenter = source.ImageView.WindowCenter;
				imageDoc.ImageView.WindowWidth = source.ImageView.WindowWidth;
				imageDoc.ImageView.Inverted = source.ImageView.Inverted;
				subtractedSeries.AddImage(imageDoc);
				imageDoc.IsDirty = true;
				subtractedSeries.IsDirty = true;
				List<IDicomImageView> imageViews = new List<IDicomImageView>();

				foreach (ImageDocumentViewModel image in subseries)
				{
					imageViews.Add(image.ImageView);
				}
				imageDoc.PerformOperation(ImageDocumentViewModel.Operation.MAXIMUM, imageViews);
				thread.ReportProgress(100 * (j + 1) / iterator.SubseriesCount);
				if (thread.CancellationPending) break;
			}
			// Restore cursor to the way it was before.
			App.Instance.MainForm.Cursor = oldCursor;
			return subtractedSeries;
		}

		/// <summary>
		/// Same as the maximum variant but takes the MINIMUM over each subseries' images.
		/// </summary>
		public DisplaySetDocumentViewModel SubtractToFindMinSlope(ImageDocumentViewModel document, string newSeriesName, SubseriesIterator iterator, BackgroundWorker thread)
		{
			App.Instance.Authorize(NovaPacsPermission.UseDynamicImageProcessing);
			if ((document == null) || (this.DisplaySetDocument == null) ||
				(this.DisplaySetDocument.DocumentData.SeriesInstanceUID != document.Parent.DocumentData.SeriesInstanceUID) ||
				(this.DisplaySetDocument.SubtractionReferenceFrame != null) ||
				(this.DisplaySetDocument.ImageCount < 2))
			{
				return null;
			}
			if (document.ImageView.DicomImage.IsColorImage)
			{
				App.Instance.
					ShowWarning(document.Parent.Parent.Model.DocumentData.Datasource,
						Strings.SeriesControl0002, document == null ? (Logging.Context)null : document.GetContext());
				return null;
			}

			// show a wait cursor while the image is subtracting.
			Cursor oldCursor = App.Instance.MainForm.Cursor;
			App.Instance.MainForm.Cursor = Cursors.WaitCursor;

			string uid = DicomDataset.GenerateUID();
			int instanceNum = 1;
			DisplaySetDocumentViewModel subtractedSeries = null;

			for (int j = 0; j < iterator.SubseriesCount; j++)
			{
				List<ImageDocumentViewModel> subseries = iterator.GetSubseries(j);

				ImageDocumentViewModel source = subseries[0];
				ImageDicomFileDocumentViewModel newImage = this.CopyImage(source.ImageView.DicomImage, source.FrameNumber, newSeriesName, uid, instanceNum++);
				if (subtractedSeries == null)
				{
					subtractedSeries = new DisplaySetDocumentViewModel(this.DisplaySetDocument.Parent, new Meltavex.Libraries.Dicom.DicomFile(newImage.Model.DicomFile, Meltavex.Dicom.RequiredTags.None, false, false));
					CommandProcessor.ActiveLightBox.ActiveStudy.AddSeries(subtractedSeries);
				}
				ImageDocumentViewModel imageDoc = new ImageDocumentViewModel(subtractedSeries, newImage);
				imageDoc.ImageView.WindowCenter = source.ImageView.WindowCenter;
				imageDoc.ImageView.WindowWidth = source.ImageView.WindowWidth;
				imageDoc.ImageView.Inverted = source.ImageView.Inverted;
				subtractedSeries.AddImage(imageDoc);
				imageDoc.IsDirty = true;
				subtractedSeries.IsDirty = true;
				List<IDicomImageView> imageViews = new List<IDicomImageView>();

				foreach (ImageDocumentViewModel image in subseries)
				{
					imageViews.Add(image.ImageView);
				}
				imageDoc.PerformOperation(ImageDocumentViewModel.Operation.MINIMUM, imageViews);
				thread.ReportProgress(100 * (j + 1) / iterator.SubseriesCount);
				if(thread.CancellationPending)break;
			}
			// Restore cursor to the way it was before.
			App.Instance.MainForm.Cursor = oldCursor;
			return subtractedSeries;
		}

		/// <summary>
		/// Uses subseries of two images (source first, phase second) or three (second and third);
		/// other sizes are skipped and consume no instance number. Method 0 runs the susceptibility
		/// computation; any other value runs the magnitude computation with the method passed on. j
		/// goes both to the iterator and to the computation.
		/// </summary>
		public DisplaySetDocumentViewModel SusceptibilityComputation(ImageDocumentViewModel document, string newSeriesName, SubseriesIterator iterator, int filter, int power, BackgroundWorker thread, int method)
        {
			App.Instance.Authorize(NovaPacsPermission.UseDynamicImageProcessing);
			if ((document == null) || (this.DisplaySetDocument == null) ||
				(this.DisplaySetDocument.DocumentData.SeriesInstanceUID != document.Parent.DocumentData.SeriesInstanceUID))
			{
				return null;
			}
			if (document.ImageView.DicomImage.IsColorImage)
			{
				App.Instance.
					ShowWarning(document.Parent.Parent.Model.DocumentData.Datasource,
						Strings.SeriesControl0002, document == null ? (Logging.Context)null : document.GetContext());
				return null;
			}

			// show a wait cursor while the image is subtracting.
			Cursor oldCursor = App.Instance.MainForm.Cursor;
			App.Instance.MainForm.Cursor = Cursors.WaitCursor;

			string uid = DicomDataset.GenerateUID();
			int instanceNum = 1;
			DisplaySetDocumentViewModel subtractedSeries = null;

			for (int j = 0; j < iterator.SubseriesCount; j++)
			{
				// j is stored in the iterator's CountedImages before its subseries is fetched.
				iterator.CountedImages = j;
				List<ImageDocumentViewModel> subseries = iterator.GetSubseries(j);

				ImageDocumentViewModel source;
				ImageDocumentViewModel phaseImageDocument;
				if (subseries.Count == 2)
				{
					source = subseries[0];
					phaseImageDocument = subseries[1];
				}
				else if (subseries.Count == 3)
				{
					source = subseries[1];
					phaseImageDocument = subseries[2];
				}
				else
				{
					continue;
				}
				ImageDicomFileDocumentViewModel newImage = this.CopyImage(source.ImageView.DicomImage, source.FrameNumber, newSeriesName, uid, instanceNum++);
				if (subtractedSeries == null)
				{

					subtractedSeries = new DisplaySetDocumentViewModel(this.DisplaySetDocument.Parent, new Meltavex.Libraries.Dicom.DicomFile(newImage.Model.DicomFile, Meltavex.Dicom.RequiredTags.None, false, false), true);
                    CommandProcessor.ActiveLightBox.ActiveStudy.AddSeries(subtractedSeries);
				}
				ImageDocumentViewModel imageDoc = new ImageDocumentViewModel(subtractedSeries, newImage);
				imageDoc.ImageView.WindowCenter = source.ImageView.WindowCenter;
				imageDoc.ImageView.WindowWidth = source.ImageView.WindowWidth;
				imageDoc.ImageView.Inverted = source.ImageView.Inverted;
				subtractedSeries.AddImage(imageDoc);
				imageDoc.IsDirty = true;
				subtractedSeries.IsDirty = true;

				if (method == 0)
				{
					imageDoc.ImageView.SusceptibilityComputation(source.ImageView, phaseImageDocument.ImageView, filter, power, j);//PHASE 
				}
				else if (method == 1)
				{
					imageDoc.ImageView.MagnitudeComputation(source.ImageView, phaseImageDocument.ImageView, filter, power, j, method);
				}
				else //MIP
				{
					imageDoc.ImageView.MagnitudeComputation(source.ImageView, phaseImageDocument.ImageView, filter, power, j, method);
				}
				thread.ReportProgress(100 * (j + 1) / iterator.SubseriesCount);
				if (thread.CancellationPending) break;
			}
			// Restore cursor to the way it was before.
			App.Instance.MainForm.Cursor = oldCursor;
            return subtractedSeries;
		}

		public void UnwrapPhaseImage(ImageDocumentViewModel imageDocumentViewModel, string newSeriesName, SubseriesIterator iterator, int radius, int thresholdPercent, BackgroundWorker thread)
		{
			App.Instance.Authorize(NovaPacsPermission.UseDynamicImageProcessing);
			// The image must belong to this exact display set, not just the same series UID.
			if ((imageDocumentViewModel == null) || (this.DisplaySetDocument == null) || (this.DisplaySetDocument != imageDocumentViewModel.Parent))
			{
				return;
			}
			if (imageDocumentViewModel.ImageView.DicomImage.IsColorImage)
			{
				App.Instance.
					ShowWarning(imageDocumentViewModel.Parent.Parent.Model.DocumentData.Datasource,
						Strings.SeriesControl0002, imageDocumentViewModel == null ? (Logging.Context)null : imageDocumentViewModel.GetContext());
				return;
			}

			// show a wait cursor while the image is subtracting.
			Cursor oldCursor = App.Instance.MainForm.Cursor;
			App.Instance.MainForm.Cursor = Cursors.WaitCursor;

			string uid = DicomDataset.GenerateUID();
			int instanceNum = 1;
			DisplaySetDocumentViewModel subtractedSeries = null;

			for (int j = 0; j < iterator.SubseriesCount; j++)
			{
				iterator.CountedImages = j;
				List<ImageDocumentViewModel> subseries = iterator.GetSubseries(j);

				// Only the first half of each subseries is processed, Count / 2 rounded down, so 7
				// images give 3.
				for (int i = 0; i < subseries.Count / 2; i++)
				{
					ImageDocumentViewModel source = subseries[i];
					ImageDicomFileDocumentViewModel newImage = this.CopyImage(source.ImageView.DicomImage, source.FrameNumber, newSeriesName, uid, instanceNum++);
					if (subtractedSeries == null)
					{

						subtractedSeries = new DisplaySetDocumentViewModel(this.DisplaySetDocument.Parent, new Meltavex.Libraries.Dicom.DicomFile(newImage.Model.DicomFile, Meltavex.Dicom.RequiredTags.None, false, false), true);
						CommandProcessor.ActiveLightBox.ActiveStudy.AddSeries(subtractedSeries);
					}
					ImageDocumentViewModel imageDoc = new ImageDocumentViewModel(subtractedSeries, newImage);
					imageDoc.ImageView.WindowCenter = source.ImageView.WindowCenter;
					imageDoc.ImageView.WindowWidth = source.ImageView.WindowWidth;
					imageDoc.ImageView.Inverted = source.ImageView.Inverted;
					imageDoc.IsDirty = true;
					subtractedSeries.IsDirty = true;

					// The unwrap index numbers images across subseries: subseries 2 with 6 images
					// and i = 1 gives 13.
					imageDoc.ImageView.TryUnwrap(subseries[i].ImageView, null, radius, thresholdPercent, j * subseries.Count + i);
					subtractedSeries.AddImage(imageDoc);
					if (thread.CancellationPending) break;
				}
			}
			// Restore cursor to the way it was before.
			App.Instance.MainForm.Cursor = oldCursor;
		}

        /// <summary>
        /// Copies every image into single-frame instances of a new series with a fresh UID,
        /// numbered from 1 in source order and keeping window, level and inversion. The series is
        /// built from the first copy and added to the active study; an empty source returns null.
        /// </summary>
        private DisplaySetDocumentViewModel CopyDisplaySet(DisplaySetDocumentViewModel source, string newSeriesName)
        {
            string uid = DicomDataset.GenerateUID();
            DisplaySetDocumentViewModel destination = null;
            int instanceNum = 1;
            foreach (ImageDocumentViewModel sourceImage in source)
            {
                ImageDicomFileDocumentViewModel newImage = CopyImage(sourceImage.ImageView.DicomImage, sourceImage.FrameNumber, newSeriesName, uid, instanceNum++);
                if (destination == null)
                {
                    destination = new DisplaySetDocumentViewModel(source.Parent, new Meltavex.Libraries.Dicom.DicomFile(newImage.Model.DicomFile, Meltavex.Dicom.RequiredTags.None, false, false));
                    CommandProcessor.ActiveLightBox.ActiveStudy.AddSeries(destination);
                }
                ImageDocumentViewModel imageDoc = new ImageDocumentViewModel(destination, newImage);
                imageDoc.ImageView.WindowCenter = sourceImage.ImageView.WindowCenter;
                imageDoc.ImageView.WindowWidth = sourceImage.ImageView.WindowWidth;
                imageDoc.ImageView.Inverted = sourceImage.ImageView.Inverted;
                destination.AddImage(imageDoc);
                imageDoc.IsDirty = true;
                destination.IsDirty = true;
            }

            return destination;
        }

        /// <summary>
        /// Makes a new instance from the original's model, reduced to the given frame, that joins
        /// the target series through its UID and instance number and carries its description.
        /// Callers pass one shared series UID and count instance numbers up from 1.
        /// </summary>
        public ImageDicomFileDocumentViewModel CopyImage(ImageDicomFileDocumentViewModel orig, int frameNumber,
            string seriesDescription, string seriesUID, int instanceNumber)
        {
            ImageDicomFileDocumentViewModel dicomFile;
            dicomFile = new ImageDicomFileDocumentViewModel(orig.Model.CreateNewInstance());
            dicomFile.ConvertToSingleFrame(frameNumber);
            dicomFile.SetString(ImageDicomFileDocumentViewModel.Tag.SERIES_INSTANCE_UID, seriesUID);
            dicomFile.SetInteger(ImageDicomFileDocumentViewModel.Tag.INSTANCE_NUMBER, instanceNumber);
            // clear cine and mask values that no longer apply after converting to single frame
            dicomFile.Remove(ImageDicomFileDocumentViewModel.Tag.RECOMMENDED_DISPLAY_FRAME_RATE);
            dicomFile.Remove(ImageDicomFileDocumentViewModel.Tag.START_TRIM);
            dicomFile.Remove(ImageDicomFileDocumentViewModel.Tag.STOP_TRIM);
            dicomFile.Remove(ImageDicomFileDocumentViewModel.Tag.CINE_RATE);
            dicomFile.Remove(ImageDicomFileDocumentViewModel.Tag.FRAME_TIME);
            dicomFile.Remove(ImageDicomFileDocumentViewModel.Tag.FRAME_TIME_VECTOR);
            dicomFile.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_SUBTRACTION_SEQUENCE);
            dicomFile.Remove(ImageDicomFileDocumentViewModel.Tag.RECOMMENDED_VIEWING_MODE);
            dicomFile.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_OPERATION);
            dicomFile.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_FRAME_NUMBERS);
            dicomFile.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_SUB_PIXEL_SHIFT);
            dicomFile.SetString(ImageDicomFileDocumentViewModel.Tag.SERIES_DESCRIPTION, seriesDescription);

            return dicomFile;
        }

        /// <summary>
        /// Flips selection of the active image only; it becomes the range anchor only when turned
        /// on, so turning it off keeps the earlier anchor.
        /// </summary>
        private void ToggleActiveChildSelection()
        {
            if (DisplaySetDocument == null || DisplaySetDocument.ImageCount == 0)
                return;

            ImageDocumentViewModel imageDoc = (ImageDocumentViewModel)ActiveChild.Document;
            if (imageDoc == null)
                return;

            // toggle image selection
            imageDoc.IsSelected = !imageDoc.IsSelected;
            // Remember the last selected image doc.
            if (imageDoc.IsSelected)
                _lastSelectedImageDoc = imageDoc;
            // Call event subscribers.
            if (ImageSelectionChanged != null)
                ImageSelectionChanged(this, EventArgs.Empty);
            // Update image control border highlights.
            RefreshSeriesInfo();
        }

        private delegate void OnDocumentChangedDelegate(DicomDocument sender);

        /// <summary>
        /// Signature SubtractImage uses to marshal itself onto the UI thread.
        /// </summary>
        private delegate DisplaySetDocumentViewModel SubtractImageDelegate(ImageDocumentViewModel document, string newSeriesName);
	}
}
