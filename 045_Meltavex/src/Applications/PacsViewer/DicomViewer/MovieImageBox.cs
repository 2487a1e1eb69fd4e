/*
 * Shows one display set as a cine in a single-tile box. The box holds one ImageDisplayControl and
 * a CineController. The controller's FrameChanged events are moved onto the UI thread and give the
 * control the image for the current frame. The cine starts once the display set is Loaded:
 * playback mode, frame rate, whether only selected images cycle, and auto-start come from the data
 * context. Rapid-scroll drags change the frame rate instead of scrolling. A multi-frame image
 * triggers a one-time prompt that can stop the cine and switch the layout to tiled.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using Meltavex.Applications.PacsViewer.Interfaces;
	using Meltavex.Common.ComponentModel;
	using Meltavex.Common.DicomData;
	using Meltavex.Common.DicomData.Iod;
	using Meltavex.Instrumentation;
	using Meltavex.Libraries.DicomControls;
	using Meltavex.Pacs.Documents;
	using Meltavex.Pacs.HangingProtocol;
	using Meltavex.Pacs.PacsViewer;
	using Meltavex.Pacs.ViewerDicomImaging;
	
	using Object = System.Object;

    /// <summary>
	/// This is the Movie Type Image Box.
	/// </summary>
	internal class MovieImageBox : TiledImageBox
	{
		/// <summary>
		/// _action is set in CreateChildControl; until then OnFrameChanged does nothing.
		/// </summary>
		private delegate void Action();
		private Action _action;
		/// <summary>
		/// True when more than one image was selected at cine start, so frames index
		/// SelectedImageDocuments instead of the whole display set.
		/// </summary>
		private bool _cineSelectedImages = false;
		/// <summary>
		/// Set once the user chose to keep playing over a multi-frame image, so the prompt is not
		/// shown again.
		/// </summary>
		private bool _cineWithoutMultiFrameCheck = false;

		private CineController _cineController = new CineController();


		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MovieImageBox"/> class.
		/// </summary>
		public MovieImageBox()
		{
			// Stays subscribed until Dispose, or until the user switches to tiled from the
			// multi-frame prompt.
			_cineController.FrameChanged += this.OnFrameChanged;
		}

		#endregion

		#region Methods
		/// <summary>
		/// This function overrides CreateChildControl from the base class.
		/// </summary>
		/// <param name="index">This parameter is ignored as we only create one control.</param>
		/// <returns>Returns a ImageControl</returns>
		public override IHangingProtocolControl CreateChildControl(int index)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new TiledImageBox.CreateChildControlDelegate(CreateChildControl), index);
			}

			var control = new ImageDisplayControl();
			// Turns off the control's own rapid-scroll handling, so that drag reaches this box and
			// sets the frame rate.
			control.HandleRapidScrollCommand = false;
			// Captures this control, so each frame change updates it; a later call points the
			// action at the newer control.
			this._action = () =>
				{
					this.UpdateControlDoc(control);
				};

			// The control shares the box's controller rather than running its own.
			control.SetCineController(this._cineController);

			control.DragOpBeginning += this.OnDragOpBeginning;
			control.DragOpPerformed += this.OnDisplayControlDragOperationPerformed;
			control.DragOpEnded += this.OnDisplayControlDragOperationEnded;
			control.DragOver += this.OnImageControlDragOver;
			control.DragDrop += this.OnImageControlDragDrop;
			control.MouseUp += this.OnImageControlMouseUp;
			control.DocumentChanged += this.OnImageControlDocumentChanged;

			control.ImageControl.MagnifyMode = this.MagnifyMode;
			control.ImageControl.SetDefaultZoom(DataContext.ZoomType, DataContext.ZoomLevel);

			control.ActionButtonClicked += this.OnActionButtonClicked;

			App.Instance.MainForm.ToolManager.RegisterImageControlForMouseClicks(control.ImageControl);
			this.Controls.Add(control);
			return control;
		}

		/// <summary>
		/// Forces a centered 1x1 tile before the base setup, then turns off smart layout.
		/// </summary>
		protected override void InitializeDataContext(ImageBoxDefinitionViewModel dataContext)
		{
			// Force the tile dimensions to be 1x1;
			dataContext.TileDimensions = new Size(1, 1);

			dataContext.HorizontalJustification = DisplaySetJustification.Center;
			dataContext.VerticalJustification = DisplaySetJustification.Center;
			base.InitializeDataContext(dataContext);

			this.DoSmartLayout = false;
		}

		protected override void OnDisplaySetChanging(DisplaySetDocumentViewModel currentView)
		{
			base.OnDisplaySetChanging(currentView);
		}

		/// <summary>
		/// Left empty so layout requests cannot add tiles.
		/// </summary>
		protected override void SetItemLayout(uint rows, uint columns)
		{
		}

		private void OnFrameChanged(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				// Invoke blocks until the handler has run on the UI thread, so frame updates stay
				// in order.
				this.Invoke(new EventHandler(this.OnFrameChanged), sender, e);
				return;
			}

			if (this.DisplaySetDocument != null && this.DisplaySetDocument.ImageCount > 0 && this._action != null)
			{
				this._action();
			}
		}

		/// <summary>
		/// Only runs with at least one image. Example: RecommendedDisplayFrameRate 15 with
		/// UseDicomFrameRate set and a first image at 30 fps gives 30; a first image at 0 fps keeps
		/// 15.
		/// </summary>
		private void InitializeCine()
		{
			if (this.DisplaySetDocument != null && this.DisplaySetDocument.ImageCount > 0)
			{
				this._cineController.PlaybackMode = this.DataContext.PreferredPlaybackSequencing;
				this._cineController.ObjectToCine = this.DisplaySetDocument;
				if (this.DisplaySetDocument.SelectedImageDocuments.Count > 1)
				{
					this._cineSelectedImages = true;
				}
				else
				{
					this._cineSelectedImages = false;
				}

				this._cineController.DesiredFramesPerSecond = this.DataContext.RecommendedDisplayFrameRate;
				if (this.DataContext.UseDicomFrameRate)
				{
					ImageDicomFileDocumentViewModel image = this.DisplaySetDocument[0].ImageView.DicomImage;
					if (image.FramesPerSecond > 0)
					{
						this._cineController.DesiredFramesPerSecond = (uint)image.FramesPerSecond;
					}
				}

				if (this.DataContext.AutoStartCine)
				{
					this._cineController.Play();
				}
			}
		}

		protected override void OnDisplaySetStatusChanged(DicomDocument document, DocumentState status)
		{
			base.OnDisplaySetStatusChanged(document, status);
			if (status == DocumentState.Loaded)
			{
				// Closes the loading panel opened by OnDisplaySetChanged.
				this.CloseDisplaySetMessagePanel();
				this.InitializeCine();
			}
		}

		protected override void OnDisplaySetChanged(DisplaySetDocumentViewModel newView)
		{
			base.OnDisplaySetChanged(newView);

			// If the set is already Loaded, the cine starts now; if it is Loading, a panel is
			// shown until OnDisplaySetStatusChanged reports Loaded.
			if (this.DisplaySetDocument != null && this.DisplaySetDocument.State == DocumentState.Loaded)
			{
				this.InitializeCine();
			}
			else if (this.DisplaySetDocument != null && this.DisplaySetDocument.State == DocumentState.Loading)
			{
				this.OpenDisplaySetMessagePanel(Strings.R_LoadingDisplaySetMessagePanel0001);
			}
		}

		/// <summary>
		/// The current frame indexes the selected images or the full set. For a multi-frame image
		/// the cine pauses and asks the user: Yes unhooks the frame handler, stops and switches to
		/// tiled without updating the control; No resumes and skips the check from then on.
		/// </summary>
		private void UpdateControlDoc(ImageDisplayControl control)
		{
			ImageDocumentViewModel document = null;
			if (this._cineSelectedImages)
			{
				document = this.DisplaySetDocument.SelectedImageDocuments[this.DisplaySetDocument.CurrentFrame];
			}
			else
			{
				document = this.DisplaySetDocument[this.DisplaySetDocument.CurrentFrame];
			}

			if (!this._cineWithoutMultiFrameCheck)
			{
				MultiFrameModuleIOD iod =	document.ImageView.DicomImage.Model.GetIOD<MultiFrameModuleIOD>();
				if (iod.NumberOfFrames > 1)
				{
					// Pause the cine until the user has made their decision
					this._cineController.Pause(false);
					if (MessageBox.Show(this, Strings.MultiFramesInCineWarning, Strings.MultiFrameInCineWarningTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						this._cineController.FrameChanged -= this.OnFrameChanged;
						this._cineController.Stop();
						DataContext.LayoutType = ImageBoxLayoutType.Tiled;
						return;
					}

					this._cineController.Play();
					this._cineWithoutMultiFrameCheck = true;
				}
			}

			control.Document = document;
		}

		#endregion Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this._cineController.Stop();
				this._cineController.ObjectToCine = null;
				this._cineController.FrameChanged -= this.OnFrameChanged;
				this._cineController.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// A rapid-scroll drag turns its vertical delta into a frame-rate change; any other drag
		/// goes to the base handler.
		/// </summary>
		private void OnDisplayControlDragOperationPerformed(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
		{
			ImageDocumentViewModel doc = (ImageDocumentViewModel)(sender as ImageControl).Document;
			ImageControl.ImageDragMode mode = (ImageControl.ImageDragMode)e.Mode;
			if (mode == ImageControl.ImageDragMode.RAPID_SCROLL)
			{
				this.AdjustCineFrameRate(e.Deltas.Y);
				return;
			}
			else
			{
				this.OnDragOpPerformed(sender, e);
			}
		}

		private void OnDisplayControlDragOperationEnded(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
		{
			ImageDocumentViewModel doc = (ImageDocumentViewModel)(sender as ImageControl).Document;
			ImageControl.ImageDragMode mode = (ImageControl.ImageDragMode)e.Mode;
			// The end of a rapid scroll is dropped, since its drag never went through the base
			// handler.
			if (mode != ImageControl.ImageDragMode.RAPID_SCROLL)
			{
				this.OnDragOpEnded(sender, e);
			}
		}

		/// <summary>
		/// A negative delta adds one up to 60 and a positive delta takes one away down to 1.
		/// Example: 60 with a negative delta stays 60, and 1 with a positive delta stays 1.
		/// </summary>
		private void AdjustCineFrameRate(int delta)
		{
			if (delta < 0 && (this._cineController.DesiredFramesPerSecond + 1) <= 60)
			{
				this._cineController.DesiredFramesPerSecond = this._cineController.DesiredFramesPerSecond + 1;
			}
			else
			{
				if (delta > 0 && 
					(this._cineController.DesiredFramesPerSecond > 0) && ((this._cineController.DesiredFramesPerSecond - 1) >= 1))
				{
					this._cineController.DesiredFramesPerSecond = this._cineController.DesiredFramesPerSecond - 1;
				}
			}
		}

		/// <summary>
		/// Empty, so the base cine start does nothing; InitializeCine starts playback when
		/// AutoStartCine is set.
		/// </summary>
		protected override void StartCine()
		{
		}
	}
}
