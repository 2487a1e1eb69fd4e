using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.AppCore.Mediators;
using Meltavex.Common.ComponentModel;
using static Meltavex.Instrumentation.Logging;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.DicomViewer.Interfaces;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Lightbox
{
    /// <summary>
    /// Each open study gets one tab; fonts, pen and brushes are static and shared by all tabs,
    /// created by the first tab and disposed when the instance count drops to zero.
    /// </summary>
    internal sealed class StudyTab : Panel
    {
		/// <summary>
		/// The width in pixels of the border to be drawn around this control.
		/// </summary>
		private const int BORDER_WIDTH = 2;

		/// <summary>
		/// The width in pixels of the spacing between borders of the two tabs.
		/// </summary>
		private const int SPACER_WIDTH = 2;

		/// <summary>
		/// A synchronization lock for locking the graphical objects.
		/// </summary>
		private static object _instanceLock = new object();

		/// <summary>
		/// Holds an instance of active font of the StudyTab label.
		/// </summary>
		private static Font _activeFont = null;

		/// <summary>
		/// Holds an instance of inactive font of the StudyTab label.
		/// </summary>
		private static Font _inactiveFont = null;

		/// <summary>
		/// Holds an instance of border pen of the StudyTab label.
		/// </summary>
		private static Pen _borderPen = null;

		/// <summary>
		/// Holds an instance of brush to draw the StudyTab label.
		/// </summary>
		private static Brush _brush = null;

        /// <summary>
        /// Holds an instance of inactive brush to draw the StudyTab label.
        /// </summary>
        private static Brush _inactiveBrush = null;

		/// <summary>
		/// Holds the instances of StudyTab.
		/// </summary>
		private static long _instanceCount = 0;

		/// <summary>
		/// Holds an instance of StudyPresenter Factory Service.
		/// </summary>
		private static IStudyPresenterFactoryService _studyPresenterFactoryService = null;

		/// <summary>
		/// Indicates whether this tab is active or not.
		/// </summary>
		private bool _active;

		/// <summary>
		/// Close button of StudyTab control.
		/// </summary>
		private ScaledBitmapButton _closeButton = new ScaledBitmapButton();

		/// <summary>
		/// Indicates whether this tab is dragged by StudyTabStrip Control or not.
		/// </summary>
		private bool _dragging;

		/// <summary>
		/// Set once a drag has started and kept until the next mouse down, so the click that
		/// follows a drop does not select the tab.
		/// </summary>
		private bool _dragged;

		/// <summary>
		/// The point where the mouse down event is clicked in this tab.
		/// </summary>
		private Point _startPoint;

		/// <summary>
		/// The study tied to this tab.
		/// </summary>
		private StudyDocumentViewModel _study;

		/// <summary>
		/// StudyTabStrip parent Control.
		/// </summary>
		private StudyTabControlStrip _parent;

		/// <summary>
		/// Reference to the study presenting this tab
		/// </summary>
		private IStudyPresenterAdapter _studyPresenter;

		/// <summary>
		/// The string that will be displayed on the tab to identify this study.
		/// </summary>
		private string _text = string.Empty;

        /// <summary>
		/// Initializes a new instance of class <see cref="StudyTab"/>.
		/// </summary>
		/// <param name="study">
		/// The study tied to this tab.
		/// </param>
		/// <param name="parent">
		/// The tab control that contains this tab.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="study"/> or <paramref name="parent"/> parameter is <c>null</c>.
		/// </exception>
		public StudyTab( StudyDocumentViewModel study, StudyTabControlStrip parent )
        {
	        // Initialize the internal references.
	        if ( study == null )
	        {
		        throw new ArgumentNullException( Strings.R_StudyTab0001 );
	        }
	        if ( parent == null )
	        {
		        throw new ArgumentNullException( Strings.R_StudyTab0002 );
	        }

            // Counts live tabs so Dispose knows when the last one is gone and the shared graphics
            // objects can be released.
            Interlocked.Increment( ref _instanceCount );

	        _parent = parent;
	        _study = study;

	        // The tab takes the strip height here; RefreshTabs resets it on every layout.
	        Height = _parent.Height;

	        AllowDrop = true;

	        // Both the view model and its model raise Name and State changes; both are unhooked in
	        // Dispose so the tab is not kept alive by the study.
	        _study.PropertyChanged += OnDocumentPropertyChanged;
	        _study.Model.PropertyChanged += OnDocumentPropertyChanged;

			// Lock Graphical objects
	        lock ( _instanceLock )
	        {
		        // The shared objects are created only once under the lock; later tabs reuse them,
		        // so disposing them from one tab while others live would break painting.
		        if ( _activeFont == null )
		        {
			        // Derived from this control's current Font, so all tabs use the style of
			        // whichever tab was created first.
			        _activeFont = new Font( Font, FontStyle.Bold );
		        }

		        if ( _inactiveFont == null )
		        {
			        _inactiveFont = new Font( Font, FontStyle.Regular );
		        }

                if (_borderPen == null)
                {
                    _borderPen = new Pen(Color.White, 1.0f);
                }

                if (_brush == null)
                {
                    _brush = new SolidBrush(Color.White);
                }

                if (_inactiveBrush == null)
                {
                    _inactiveBrush = new SolidBrush(Color.Gray);
                }
	        }

	        // Image and size come from the hidden strip button so every tab's close button looks
	        // the same.
	        _closeButton.ScaledImage = _parent.SharedCloseButton.ScaledImage;
	        _closeButton.Size = _parent.SharedCloseButton.Size;

	        // Width is still the default here; OnSizeChanged moves the button again once
	        // RefreshTabs sets the real width.
	        _closeButton.Location = new Point( Width - _closeButton.Width - SPACER_WIDTH, (Height / 2) - (_closeButton.Height / 2) );

	        // The same handler instance must be removed in Dispose, or the tool manager keeps the
	        // tab reachable.
	        _closeButton.Click += App.Instance.MainForm.ToolManager.StudyTabSelfCloseEventhandler;

	        Controls.Add( _closeButton );

	        _parent.BackColorChanged += OnParentsBackColorChanged;
	        _parent.SharedTooltip.SetToolTip( this, TabText );
			_parent.SharedTooltip.SetToolTip( _closeButton, Strings.R_StudyTabControl0007 );

			// Load display information.
			RefreshText( null );
        }

	    /// <summary>
	    /// Static and shared by all tabs; it must be set before LoadStudyPresenter is called, which
	    /// reads its Settings without a null check.
	    /// </summary>
	    public static IStudyPresenterFactoryService StudyPresenterFactoryService
	    {
			get { return _studyPresenterFactoryService; }
			set { _studyPresenterFactoryService = value; }
	    }

		/// <summary>
		/// Gets the ideal size of the control.
		/// </summary>
		public int IdealSize
		{
			get
			{
				// Reading Handle forces the window handle to exist so Graphics.FromHwnd has
				// something to measure against.
				IntPtr ptrDummy = Handle;
				Graphics graphics = Graphics.FromHwnd( Handle );
				// Text width rounded, plus a spacer on each side, the close button and one border.
				// Example: text 80.4 px, button 16 px gives 80 + 4 + 16 + 2 = 102.
				return ( ( int )( graphics.MeasureString( _text, _active ? _activeFont : _inactiveFont ).Width + 0.5f ) + ( SPACER_WIDTH * 2 ) + _closeButton.Width + BORDER_WIDTH );
			}
		}

		/// <summary>
		/// Gets or sets whether this tab is active or not.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return _active;
			}
			set
			{
				// Repaint only on a real change; BackColor is still reassigned each time.
				if ( _active != value )
				{
					Invalidate();
				}

				_active = value;
				BackColor = _active ? App.Instance.MainForm.BackgroundColor : Color.Transparent;
			}
		}

		/// <summary>
		/// The study tied to this tab.
		/// </summary>
		public StudyDocumentViewModel Study
		{
			get
			{
				return _study;
			}
		}

		/// <summary>
		/// Gets or sets the string that will be displayed on the tab to identify this study.
		/// </summary>
		public string TabText
		{
			get
			{
				return ( _text );
			}
			set
			{
				_text = value;
			}
		}

		/// <summary>
		/// Reference to the study presenting this tab
		/// </summary>
		public IStudyPresenterAdapter StudyPresenterAdapter
		{
			get { return _studyPresenter; }
		}

        /// <summary>
        /// Loads the Study Presenter. It will load based on modality. In case modality is not found, it will load default from settings
        /// </summary>
        public void LoadStudyPresenter()
        {
            // Created once per tab; later calls keep the existing presenter.
            if (_studyPresenter == null)
            {
                var presenterId = StudyPresenterFactoryService.Settings.DefaultStudyPresenter;

                // A presenter mapped to the study's modality takes precedence over the default.
                if( StudyPresenterFactoryService.Settings.ModalityStudyPresenterMap.ContainsKey( _study.Model.DocumentData.Modality ) )
                {
                    presenterId = StudyPresenterFactoryService.Settings.ModalityStudyPresenterMap[_study.Model.DocumentData.Modality];
                }

                var factory = StudyPresenterFactoryService.GetPlugInFactory( presenterId );
                // If the mapped presenter has no factory, retry once with the default; if that
                // also has none, no presenter is created and the adapter stays null.
                if ( factory == null && presenterId != StudyPresenterFactoryService.Settings.DefaultStudyPresenter )
                {
                    presenterId = StudyPresenterFactoryService.Settings.DefaultStudyPresenter;
                    factory = StudyPresenterFactoryService.GetPlugInFactory( presenterId );
                }

                if( factory != null )
                {
                    _studyPresenter = factory.CreateInstance();
                    // Manager and study are set after creation, in that order, before anyone else
                    // can see the presenter.
                    _studyPresenter.OpenStudiesManager = _parent.OpenStudiesManager;
                    _studyPresenter.Study = _study;
                }
            }
        }

		/// <summary>
		/// Releases resources used by this control.
		/// </summary>
		/// <param name="disposing">
		/// Set to <c>true</c> when the managed resources should be disposed.
		/// </param>
		protected override void Dispose( bool disposing )
        {
			// Each block nulls its field, so a second Dispose call skips the work already done.
			if ( _parent != null )
			{
				_parent.BackColorChanged -= OnParentsBackColorChanged;
				_parent.SharedTooltip.SetToolTip( this, String.Empty );
				_parent.SharedTooltip.SetToolTip( _closeButton, String.Empty );
				_parent = null;
			}

			if ( _closeButton != null )
			{
				_closeButton.Click -= App.Instance.MainForm.ToolManager.StudyTabSelfCloseEventhandler;
				_closeButton.Dispose();
				_closeButton = null;
			}

			if ( _study != null )
			{
				_study.PropertyChanged -= OnDocumentPropertyChanged;
				_study.Model.PropertyChanged -= OnDocumentPropertyChanged;
				_study = null;
			}

			// Only the last tab alive releases the shared graphics objects; a later new tab
			// recreates them.
			if ( Interlocked.Decrement( ref _instanceCount ) == 0 )
			{
				lock ( _instanceLock )
				{
					if ( _activeFont != null )
					{
						_activeFont.Dispose();
						_activeFont = null;
					}

					if ( _inactiveFont != null )
					{
						_inactiveFont.Dispose();
						_inactiveFont = null;
					}

					if ( _borderPen != null )
					{
						_borderPen.Dispose();
						_borderPen = null;
					}

					if ( _brush != null )
					{
						_brush.Dispose();
						_brush = null;
					}

                    if (_inactiveBrush != null)
                    {
                        _inactiveBrush.Dispose();
                        _inactiveBrush = null;
                    }
				}
			}

	        AllowDrop = false;
            // The presenter is released only on explicit disposal; its Study is cleared before it
            // is disposed.
            if (disposing && _studyPresenter != null)
            {
                _studyPresenter.Study = null;
                _studyPresenter.Dispose();
                _studyPresenter = null;
            }
			base.Dispose( disposing );
		}

		/// <summary>
		/// Refreshes the text of the tab depending on the text mode.
		/// </summary>
		public void RefreshText( DisplaySetDocumentViewModel seriesDoc)
		{
			// Also called from property-change handlers that may fire after the tab has been
			// disposed.
			if ( IsDisposed )
			{
				return;
			}

			if (_study == null)
			{
				return;
			}

			if (seriesDoc == null)
			{
				// Without a given series the first series of the study supplies the label.
				seriesDoc = _study.FirstSeries;
			}

			string newText = Strings.R_StudyTabControl0005;

            // Teaching files always use the study description as the label.
            if (_study.Model.DocumentData.IsTeachingFile)
            {
                newText = _study.Model.DocumentData.StudyDescription;
            }
            else if (seriesDoc == null
                || seriesDoc.ImageCount == 0
                || (seriesDoc[seriesDoc.FirstVisibleImageIdx].ImageView.DicomImage.Model != null
                && seriesDoc[seriesDoc.FirstVisibleImageIdx].ImageView.DicomImage.Model.LoadException != null))
            {
                // Handle the error case with a generic tab name.
                newText = _study.Name;
            }
			else
			{
                // For RT Dose RoiHistograms, because it certainly makes no sense to use as a tab title
                if (seriesDoc.IsAggregate)
                {
                    // Takes the first non-aggregate series of the study; if there is none, the
                    // aggregate series is kept.
                    foreach (DisplaySetDocumentViewModel child in _study)
                    {
                        if (child.IsAggregate == false)
                        {
                            seriesDoc = child;
                            break;
                        }
                    }
                }

				var label = App.Instance.Preferences.Label.GetStringFromLabelTags(
					App.Instance.Preferences.Label.GetStudyLabelTags(
						              _study.Model.DocumentData.Modality
				              ),
					              seriesDoc
					);

				newText = label;
			}

            // The comment marker is appended before the state is added, so it stays with the label
            // text.
            if (_study.HasComments)
            {
                newText += Strings.R_StudyTabControl0008;
            }

            // Display the state as part of the description.
            if (_study.Model.State != DocumentState.Loaded)
            {
                // While loading is not Complete the localized state name is put around the label
                // by the format string.
                newText = string.Format(Strings.StudyTabControl0002,
                    EnumRes.GetEnumLocaleName<DocumentState>(_study.Model.State), newText);
            }

			// Tooltip update and the synchronous repaint happen only when the text really changed.
			if ( _text != newText )
			{
				_text = newText;
				_parent.SharedTooltip.SetToolTip( this, _text );
				Invalidate();
				Update();
			}
		}

		/// <summary>
		/// Overrides the protected <see cref="Control.OnClick"/> method.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> instance containing the event data.
		/// </param>
		protected override void OnClick( EventArgs e )
		{
			// Suppress the event if we just finished dragging and dropping this tab.
			if ( !_dragged )
			{
				base.OnClick( e );
			}
		}

		/// <summary>
		/// Wire up to document property changes to set dirty state, update labels, etc.
		/// </summary>
        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if ( IsDisposed )
			{
				return;
			}

		    // Only a DicomDocument sender reports load status; a view model sender refreshes text
		    // only.
		    var doc = sender as DicomDocument;

			switch ( e.PropertyName )
			{
				case "Name":
					RefreshText( null );
					break;
		        case "State":
                    RefreshText( null );
                    if (doc != null)
                        OnDocumentStatusChanged(doc, doc.State);
			        break;
			}
		}

        private void OnDocumentStatusChanged(DicomDocument source, DocumentState status)
        {
            if (IsDisposed)
            {
                return;
            }

            // Completion logs load time and ends the high-resource operation; failures here are
            // swallowed so they never block the state change.
            if ((status == DocumentState.Loaded))
            {
                try
                {
                    _study._loadTimeEnd = DateTime.Now;

                    TimeSpan diff = _study._loadTimeEnd - _study._loadTimeStart;
                    Default.Verbose(string.Format(Strings.StudyTabControl0004,
                        _study.Model.DocumentData.Patient.FirstName, _study.Model.DocumentData.Patient.LastName,
                        _study.Model.DocumentData.Patient.ID, _study.Model.InstanceUID, diff.ToString()));

                    // indicate end of DimensionNode when _loadTime values are filled
                    HighResourceOperationsMediator.Instance.NotifyColleagues(HighResourceMessages.HigResourceOperationEnded, null);
                }
                catch
                {
                    // Ignore trace information problems
                }
            }
        }

		/// <summary>
		/// Overrides the protected <see cref="Control.OnMouseDown"/> method.
		/// </summary>
		/// <param name="e">
		/// A <see cref="MouseEventArgs"/> instance containing the event data.
		/// </param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Dragging starts armed at every mouse down and _dragged is reset so the next click
			// counts.
			_dragging = true;
			_dragged = false;
			_startPoint = new Point(e.X, e.Y);
		}

		/// <summary>
		/// Overrides the protected <see cref="Control.OnMouseMove"/> method. Use this function
		/// to intuit that a mouse drag has been started.
		/// </summary>
		/// <param name="e">
		/// A <see cref="MouseEventArgs"/> instance containing the event data.
		/// </param>
		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove( e );

			if ( _dragging )
			{
				// A drag begins once the pointer moved more than 5 px in Manhattan distance;
				// smaller moves still count as a click.
				if ( Math.Abs( e.X - _startPoint.X ) + Math.Abs( e.Y - _startPoint.Y ) > 5 )
				{
					_dragged = true;
					// DoDragDrop blocks until the drop ends; the study itself is the drag data.
					DoDragDrop( _study, DragDropEffects.Move );
					_dragging = false;
				}
			}
		}

		/// <summary>
		/// Overrides the protected <see cref="Control.OnMouseUp"/> method.
		/// </summary>
		/// <param name="e">
		/// A <see cref="MouseEventArgs"/> instance containing the event data.
		/// </param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			_dragging = false;
		}

		/// <summary>
		/// Overrides the protected <see cref="Control.OnPaint"/> method.
		/// </summary>
		/// <param name="e">
		/// Paint event arguments.
		/// </param>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (Disposing || IsDisposed || e == null)
            {
                return;
            }

			// The background is painted here because OnPaintBackground is empty.
			e.Graphics.Clear(Color.Black);
			string text = _text == null ? string.Empty : _text;
			SizeF size = e.Graphics.MeasureString(text, _active ? _activeFont : _inactiveFont);

			// Crop text if necessary
			if ((int)(size.Width + 0.5f) > ClientRectangle.Width - BORDER_WIDTH - (ClientRectangle.Width - _closeButton.Location.X) - SPACER_WIDTH)
			{
				// The suffix is appended, then characters are removed one by one from the end of
				// the original text, so the suffix survives while the label shrinks.
				int i = text.Length - 1;
				text += Strings.R_StudyTabControl0009;
				while (i >= 0 && (int)(size.Width + 0.5f) > ClientRectangle.Width - BORDER_WIDTH
						- (ClientRectangle.Width - _closeButton.Location.X) - SPACER_WIDTH)
				{
					text = text.Remove(i--, 1);
					size = e.Graphics.MeasureString(text, _active ? _activeFont : _inactiveFont);
				}
			}

            // Text is centred in the area left of the close button, at the button's vertical
            // position.
            e.Graphics.DrawString(text, _active ? _activeFont : _inactiveFont,
                                  _active ? _brush : _inactiveBrush,
                                  (ClientRectangle.Width - (ClientRectangle.Width - _closeButton.Location.X)) / 2 - (size.Width / 2),
                                  _closeButton.Location.Y);

            //we will draw the line seperating inactive tab text rectangles
            Point[] border = new Point[] { new Point(ClientRectangle.X, ClientRectangle.Y + ClientRectangle.Height - 1), new Point(ClientRectangle.X, ClientRectangle.Y),
                                            new Point(ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y),
                                            new Point(ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y + ClientRectangle.Height - 1)};
            e.Graphics.DrawLines(_borderPen, border);
            // Inactive tabs also get a bottom edge; the active tab stays open at the bottom.
            if (_active == false)
            {
                e.Graphics.DrawLine(_borderPen,border[3],border[0]);
            }

            base.OnPaint(e);
        }

		/// <summary>
		/// Overrides the protected <see cref="Control.OnPaintBackground"/> method.
		/// </summary>
		/// <param name="e">
		/// Paint event arguments.
		/// </param>
		protected override void OnPaintBackground( PaintEventArgs e )
        {
        }

		private void OnParentsBackColorChanged( object sender, EventArgs e )
		{
			BackColor = _active ? App.Instance.MainForm.BackgroundColor : _parent.BackColor;
		}

		/// <summary>
		/// Overrides the protected <see cref="Control.OnSizeChanged"/> method.
		/// </summary>
		/// <param name="e">
		/// The <see cref="EventArgs"/> instance containing the event data.
		/// </param>
		protected override void OnSizeChanged( EventArgs e )
		{
			base.OnSizeChanged( e );
			_closeButton.Location = new Point( Width - _closeButton.Width - SPACER_WIDTH, ( Height / 2 ) - ( _closeButton.Height / 2 ) );
			// The close button is hidden when the tab is narrower than twice the button width.
			_closeButton.Visible = Width >= ( _closeButton.Width * 2 );
			Invalidate();
			Update();
		}
    }
}
