/*
 * Hosts an image control and a VCR panel and plays multi-frame documents as cine through a
 * CineController. When the inner control's document changes, OnDocumentChanged moves the
 * FramesChanged subscription to the new document and reconfigures the cine and slab controllers.
 * It then raises this control's own DocumentChanged and may restart playback. A mouse press or
 * drag on the image pauses a playing cine and resumes it on release, and rapid-scroll drags are
 * turned into frame steps, with a timed hold at the first and last frame. Cine controller events
 * can arrive off the UI thread and are marshaled back before any control is touched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Instrumentation;
using Meltavex.Libraries.DicomControls;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;

using UMELTAVEX = Meltavex.Pacs.PacsViewer;
using DRAWING = System.Drawing;

namespace Meltavex.Applications.PacsViewer.DicomViewer {
	/// <summary>
	/// Implements IHangingProtocolControl mostly by passing ID and Document through to the inner
	/// image control; it reports no children and counts as visible whenever a document is set.
	/// </summary>
	public class ImageDisplayControl : UserControl, IHangingProtocolControl {

		#region Events and Delegates
		/// <summary>
		/// These three events re-raise the inner control's drag events; DragOpPerformed is withheld
		/// while this control consumes a rapid-scroll drag itself.
		/// </summary>
		public event DicomImageControl.DragOpHandler DragOpBeginning;
		public event DicomImageControl.DragOpHandler DragOpPerformed;
		public event DicomImageControl.DragOpHandler DragOpEnded;
        /// <summary>
        /// Raised with the inner control's sender and arguments unchanged.
        /// </summary>
        public event EventHandler<ActionButtonClickEventArgs> ActionButtonClicked;
		#endregion // Event

		#region Private Member Variables

		/// <summary>
		/// One-shot hold timer; a rapid scroll that reaches the first or last frame starts it, and
		/// PauseCineTick releases the hold after 750 ms.
		/// </summary>
		private Timer _pauseTimer = new Timer();
		/// <summary>
		/// Vertical drag pixels not yet turned into frame steps; reset to 0 after each step and at
		/// drag end.
		/// </summary>
		private int _accumulatedDragDelta;
		/// <summary>
		/// True from drag begin to drag end when the drag began on a multi-frame document in a mode
		/// this control handles; it gates the Performed and Ended handling.
		/// </summary>
		private bool _startedCommandInThis;

		private CineController _cineController;
		/// <summary>
		/// When true the controller came in through the public SetCineController, so FrameChanged
		/// is not handled here and UpdateCineController leaves its object and frame rate alone.
		/// </summary>
		private bool _isExternalCineController;

		private VcrPanel _vcrControls;
		private ImageControl _displayControl;

		/// <summary>
		/// Set when a mouse press or drag paused a playing cine, so that the matching release
		/// resumes it.
		/// </summary>
		private bool _forcedPause;

		/// <summary>
		/// While true, a scroll that is already at an end frame is held instead of passed on; the
		/// timer tick clears it.
		/// </summary>
		private bool _pauseScroll = true;
		/// <summary>
		/// Keeps the hold timer from being restarted on each drag step during one hold.
		/// </summary>
		private bool _scrollPauseStarted;

		private const uint DEFAULT_FRAME_RATE = 30;
		/// <summary>
		/// Bounds that AdjustCineFrameRate keeps the desired rate within.
		/// </summary>
		private const uint MINIMUM_FRAME_RATE = 1;
		private const uint MAXIMUM_FRAME_RATE = 60;

		/// <summary>
		/// Records that StartCine was called; with _autoStartCines set, each document change calls
		/// StartCine again.
		/// </summary>
		private bool _cinesStarted;
		private bool _autoStartCines;

		private System.ComponentModel.IContainer components;
		private PictureBox _loadingPictureBox;

		#endregion // Private Member Variables

		#region CONSTRUCTOR
		public ImageDisplayControl ( ) {
			_pauseTimer.Tick += new EventHandler(PauseCineTick);
			_pauseTimer.Interval = 750;

			// Every handler is wired before the control is added below, so no image or drag event
			// is missed.
			_displayControl = RenderingProviders.CreateImageControl( );
			_displayControl.BackColor = this.BackColor;
			_displayControl.ImageViewChanged += OnImageViewChanged;
			_displayControl.DocumentChanged += OnDocumentChanged;
            _displayControl.ActionButtonClicked += OnActionButtonClicked;

			_displayControl.AllowDrop = true;
			_displayControl.DragOver += new DragEventHandler(OnDisplayControlDragOver);
			_displayControl.DragDrop += new DragEventHandler(OnDisplayControlDragDrop);
			_displayControl.MouseDown += new MouseEventHandler(OnDisplayControlMouseDown);
			_displayControl.MouseUp += new MouseEventHandler(OnDisplayControlMouseUp);
			_displayControl.DragOpBeginning += OnDisplayControlDragOperationBeginning;
			_displayControl.DragOpPerformed += OnDisplayControlDragOperationPerformed;
			_displayControl.DragOpEnded += OnDisplayControlDragOperationEnded;

			_displayControl.Visible = true;

			// The VCR panel must exist before the SetCineController call below, which assigns the
			// controller to it.
			_vcrControls = new VcrPanel( );
			_vcrControls.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
			_vcrControls.MouseUp += new MouseEventHandler(OnVCRControlMouseUp);
			// Starts hidden and disabled; it is shown only once the cine object has more than one
			// frame.
			_vcrControls.Visible = false;
			_vcrControls.Enabled = false;

			// Create the cines. This might get udpated later
			SetCineController(new CineController( ), false);

			// Creates _loadingPictureBox, which OnResize and the load handlers use.
			InitializeComponent( );
			this.HandleRapidScrollCommand = true;
			this.BackColor = Color.Black;
			// Added after the loading picture box, so in WinForms z-order the loading box stays in
			// front of both.
			this.Controls.Add(_vcrControls);
			this.Controls.Add(_displayControl);
		}
		#endregion // CONSTRUCTOR

		/// <summary>
		/// When true, UpdateDisplayRects lays out over the whole client area rather than the
		/// largest part lying on one screen.
		/// </summary>
		public bool IsFloating { get; set; }

		#region Public Member Functions and Properties

		public SeriesViewMode ViewMode {
			// Fixed to Cine for this control.
			get { return SeriesViewMode.Cine; }
		} // ViewMode property

		public ImageControl ImageControl {
			get { return _displayControl; }
		}

		/// <summary>
		/// Convenience method to know if the series / object to cine can cine. Guards against
		/// some objects, which should be checked using CineController.State, but might not always be.
		/// </summary>
		public bool IsCineable {
			get { return _cineController != null && _cineController.ObjectToCine != null && _cineController.ObjectToCine.NumFrames > 1; }
		}

		public bool CinePlaying {
			get { return _cineController.CurrentState == CineController.CineState.Playing; }
		}

		public bool CinePaused {
			get { return _cineController.CurrentState == CineController.CineState.Paused; }
		}

		public bool CineStopped {
			get { return _cineController.CurrentState == CineController.CineState.Stopped; }
		}

		/// <summary>
		/// Hands in a controller owned elsewhere; the constructor uses the private overload with
		/// false for its own default controller.
		/// </summary>
		public void SetCineController(CineController cineController) {
			SetCineController(cineController, true);
		}

		private void SetCineController(CineController cineController, bool externalControl) {

			if (cineController == null) {
				throw new ArgumentNullException("cineController cannot be null.");
			}

			// The flag is set before subscribing, because it decides below whether FrameChanged is
			// handled here.
			_isExternalCineController = externalControl;

			// Remove and dispose the event handlers and old cine controller
			if (_cineController != null) {
				_cineController.FrameChanged -= OnFrameChanged;
				_cineController.Stopped -= OnCineStopped;
				_cineController.Started -= OnCineStarted;
				_cineController.Paused -= OnCinePaused;
				_cineController.LoadChanged -= OnCineControllerLoadChanged;
				_cineController.SlowLoadNotification -= OnCineControllerSlowLoad;

				_cineController.Dispose( );
			}

			// Update the cine controller values
			_cineController = cineController;

			// An external controller's frame changes are not redrawn by this control.
			if (!_isExternalCineController) {
				_cineController.FrameChanged += OnFrameChanged;
			}

			_cineController.Stopped += OnCineStopped;
			_cineController.Started += OnCineStarted;
			_cineController.Paused += OnCinePaused;
			_cineController.ObjectToCineChanged += OnCineObjectChanged;
			_cineController.LoadChanged += OnCineControllerLoadChanged;
			_cineController.SlowLoadNotification += OnCineControllerSlowLoad;

			// update controls
			_vcrControls.CineController = _cineController;
		}

		public void PauseCine( ) {
			_cineController.Pause(false);
		}

		/// <summary>
		/// The flags are set even when nothing can play, so that a later document change with
		/// autoStart can start playback then.
		/// </summary>
		public void StartCine(bool autoStart = false) {
			if (IsCineable) {
				_cineController.Play( );
			}

			_cinesStarted = true;
			_autoStartCines = autoStart;
		}

		/// <summary>
		/// Clearing _cinesStarted stops document changes from restarting playback.
		/// </summary>
		public void StopCine( ) {
			_cinesStarted = false;
			_cineController.Stop( );
		}

		public void RestartCine(bool manualRestart) {
			// Resumes only from Paused; a manual restart overrides a manual pause, while an
			// automatic one leaves a manual pause in place.
			if (IsCineable && _cineController.CurrentState == CineController.CineState.Paused) {
				//if manual restart, restart wkthru
				//if auto restart, only restart if not manually paused
				if (manualRestart || !_cineController.ManuallyPaused) {
					_cineController.Play( );
				}
			}
		}

		private void OnDisplayControlEntered(object sender, EventArgs e) {
			if (_cineController.ObjectToCine != null && _cineController.ObjectToCine.NumFrames > 1) {
				if (!_vcrControls.Visible) {
					_vcrControls.Show( );
				}
			}
		}

		private void OnChildControlLeft(object sender, EventArgs e) {
			DRAWING.Point point = Control.MousePosition;

			if (!this.ClientRectangle.Contains(point)) {
				if (_cineController.ObjectToCine != null && _cineController.ObjectToCine.NumFrames > 1) {
					if (_vcrControls.Visible) {
						_vcrControls.Hide( );
					}
				}
			}
		}

		private void OnCineObjectChanged(object sender, EventArgs e) {
			//need to invoke onto UI thread
			if (InvokeRequired) {
				// Invoke blocks the calling thread until the UI thread has run the handler.
				Invoke(new EventHandler(OnCineObjectChanged), new Object[] { sender, e });
			} else {
				if (IsCineable) {
				    if (!_vcrControls.Enabled || !_vcrControls.Visible) 
                    {
				        _vcrControls.Enabled = _vcrControls.Visible = true;
				    }
				} else {
					// Both are turned off for single-frame or missing objects, so the panel takes
					// no space in UpdateDisplayRects.
					_vcrControls.Enabled = _vcrControls.Visible = false;
				}
			}
		}

		private void OnCineStopped(object sender, EventArgs e) {
			if (InvokeRequired) {
				Invoke(new EventHandler(OnCineStopped), new object[] { sender, e });
			} else {
				// Stopping and pausing repaint the image so it draws in its not-playing state;
				// starting only sets the flag.
				_displayControl.IsCinePlaying = false;
				_displayControl.Invalidate( );
			}
		}

		private void OnCineStarted(object sender, EventArgs e) {
			if (InvokeRequired) {
				Invoke(new EventHandler(OnCineStarted), new object[] { sender, e });
			} else {
				_displayControl.IsCinePlaying = true;
			}
		}

		private void OnCinePaused(object sender, EventArgs e) {
			if (InvokeRequired) {
				Invoke(new EventHandler(OnCinePaused), new object[] { sender, e });
			} else {
				_displayControl.IsCinePlaying = false;
				_displayControl.Invalidate( );
			}
		}

		private void OnDisplayControlMouseDown(object sender, MouseEventArgs e) {
			// A press on a playing cine pauses it; the release below resumes it.
			if (CinePlaying) {
				PauseCine( );
				_forcedPause = true;
			}
		}

		private void OnDisplayControlMouseUp(object sender, MouseEventArgs e) {
			if (_forcedPause) {
				_forcedPause = false;
				// StartCine(false) also clears _autoStartCines, so later document changes do not
				// restart playback on their own.
				StartCine(false);
			}
			OnMouseUp(e);
		}

		private void OnVCRControlMouseUp(object sender, MouseEventArgs e) {
			OnMouseUp(e);
		}

		private void OnDisplayControlDragOver(object sender, DragEventArgs e) {
			// Drag events on the inner control are re-raised as this control's own, so its
			// DragOver and DragDrop subscribers see drops on the image.
			OnDragOver(e);
		}

		private void OnDisplayControlDragDrop(object sender, DragEventArgs e) {
			OnDragDrop(e);
		}

		private void OnDisplayControlDragOperationBeginning(DicomImageControl sender, DicomImageControl.DragOpEventArgs e) {
			ImageControl control = sender as ImageControl;
			ImageControl.ImageDragMode mode = (ImageControl.ImageDragMode)e.Mode;
			bool cancelEvent = false;

			// Any drag pauses a playing cine; OnDisplayControlDragOperationEnded resumes it.
			if (CinePlaying) {
				PauseCine( );
				_forcedPause = true;
			}

			if (_cineController.ObjectToCine != null && _cineController.ObjectToCine.NumFrames > 1) {
				// Claims the drag only when there is no image view or the image loaded without an
				// exception.
				if (control.ImageView == null || control.ImageView.DicomImage.Model.LoadException == null) {
					switch (mode) {
						// Rapid scroll is claimed only when HandleRapidScrollCommand is set;
						// window/level and zoom are always claimed.
						case ImageControl.ImageDragMode.RAPID_SCROLL:
							if (this.HandleRapidScrollCommand) {
								_startedCommandInThis = true;
							}
							break;
						case ImageControl.ImageDragMode.WINDOW_LEVEL:
							_startedCommandInThis = true;
							break;
						case ImageControl.ImageDragMode.ZOOM:
							_startedCommandInThis = true;
							break;
						default:
							break;
					}
				}
			}

			if (DragOpBeginning != null) {
				if (!cancelEvent) {
					DragOpBeginning(sender, e);
				}
			}
		}

		void OnDisplayControlDragOperationEnded(DicomImageControl sender, DicomImageControl.DragOpEventArgs e) {
			ImageControl control = (ImageControl)sender;
			ImageControl.ImageDragMode mode = (ImageControl.ImageDragMode)e.Mode;
			bool cancelEvent = false;

			if (_startedCommandInThis) { //drag originated in this
				if (_cineController.ObjectToCine != null && _cineController.ObjectToCine.NumFrames > 1 && control.Document != null) {
					if (control.ImageView.DicomImage.Model.LoadException == null) {
						switch (mode) {
							case ImageControl.ImageDragMode.RAPID_SCROLL:
								if (this.HandleRapidScrollCommand) {
									// Resets the end-frame hold and any leftover delta, so the
									// next drag starts fresh.
									_pauseScroll = true;
									_scrollPauseStarted = false;
									_accumulatedDragDelta = 0;
								}
								break;
							case ImageControl.ImageDragMode.WINDOW_LEVEL:
								// The casts assume Document is an ImageDocumentViewModel.
								if (!((ImageDocumentViewModel)Document).Parent.ApplyToAll) // win level does it itself
								{
									((ImageDocumentViewModel)Document).PerformOperation(ImageDocumentViewModel.Operation.SET_WIN_LEVEL, Document);
								}
								break;
							case ImageControl.ImageDragMode.ZOOM:
								if (!((ImageDocumentViewModel)Document).Parent.ApplyToAll) // zoom is done in child
								{
									((ImageDocumentViewModel)Document).ImageView.CommitZoom();
								}
								break;
							default:
								break;
						}
					}
				}
			}

			if (!cancelEvent) {
				if (DragOpEnded != null) {
					DragOpEnded(sender, e);
				}
			}

			// Cleared only after DragOpEnded is raised, then a cine paused at drag begin is
			// resumed.
			_startedCommandInThis = false;

			if (_forcedPause) {
				_forcedPause = false;
				StartCine(false);
			}
		}

		void OnDisplayControlDragOperationPerformed(DicomImageControl sender, DicomImageControl.DragOpEventArgs e) {
			ImageControl control = (ImageControl)sender;
			bool cancelEvent = false;

			if (_startedCommandInThis) {
				if (_cineController.ObjectToCine != null && _cineController.ObjectToCine.NumFrames > 1 && control.Document != null) {
					ImageControl.ImageDragMode mode = (ImageControl.ImageDragMode)e.Mode;
					if (mode == ImageControl.ImageDragMode.RAPID_SCROLL) { //diff IDC rapid scroll - Use it only if specified
					    if (control.ImageView != null && this.HandleRapidScrollCommand) {
					        cancelEvent = true;
					        // cancelEvent is set first, so a step below the sensitivity threshold
					        // is swallowed; only the Y movement counts.
					        _accumulatedDragDelta += e.Deltas.Y;

					        // Example with sensitivity 10: 25 pixels gives 2 frames, halved to 1;
					        // -35 gives -3, halved to -1 by truncating division; from frame 5 of
					        // 20 the first case goes to frame 6.
					        if (System.Math.Abs(_accumulatedDragDelta) >= UMELTAVEX.App.Instance.Preferences.General.MouseScrollSensitivity) { //divide by delta before moving a slice
					            int frameDelta = _accumulatedDragDelta / UMELTAVEX.App.Instance.Preferences.General.MouseScrollSensitivity;
					            if (System.Math.Abs(frameDelta) > 1) {
					                frameDelta /= 2; //cut speed in half?
					            }

					            int newFrame = _cineController.CurrentFrame + frameDelta;
					            // The new frame is clamped to 0..NumFrames-1, so a drag past
					            // either end lands on the end frame.
					            if (newFrame >= _cineController.ObjectToCine.NumFrames) {
					                newFrame = _cineController.ObjectToCine.NumFrames - 1;
					            } else if (newFrame < 0) {
					                newFrame = 0;
					            }
					            // At an end frame the object already shows, the first step starts
					            // the hold and is swallowed; after the tick the next step passes
					            // up with deltas of twice the sensitivity in the drag direction.
					            if (newFrame == 0 || newFrame == _cineController.ObjectToCine.NumFrames - 1) {
					                if (newFrame == _cineController.ObjectToCine.CurrentFrame) {
					                    if (_pauseScroll) {
					                        //Ignore; we are in the middle of the timer
					                        if (!_scrollPauseStarted) {
					                            _scrollPauseStarted = true;
					                            _pauseTimer.Start( );
					                        }
					                    }
					                    else {
					                        cancelEvent = false; //Let the parent's event through so the panels switch
					                        _pauseScroll = true;
					                        _scrollPauseStarted = false;
					                        //Adjust deltas
					                        e.Deltas = new Point(
					                            e.Deltas.X,
					                            _accumulatedDragDelta >= 0 ? UMELTAVEX.App.Instance.Preferences.General.MouseScrollSensitivity * 2 : UMELTAVEX.App.Instance.Preferences.General.MouseScrollSensitivity * -2);
					                        _accumulatedDragDelta = 0;
					                    }
					                }
					                else {
					                    // Reaching an end frame from elsewhere is an ordinary step
					                    // with no hold.
					                    _cineController.SetFrame(newFrame);
					                    // Marks the drag as having changed something, then clears
					                    // the delta for the next step.
					                    e.SomethingChanged = true;
					                    _accumulatedDragDelta = 0;
					                }
					            }
					            else {
					                _cineController.SetFrame(newFrame);
					                e.SomethingChanged = true;
					                _accumulatedDragDelta = 0;
					            }
					        }
					    }
					}
				}
			}
            
			// Drags in other modes, or drags that did not start here, are always passed on.
			if (DragOpPerformed != null) {
				if (!cancelEvent) {
					DragOpPerformed(sender, e);
				}
			}
		}

		private void OnFrameChanged(object sender, EventArgs e) {
			//need to push this onto the UI thread
			if (InvokeRequired) {
				Invoke(new EventHandler(OnFrameChanged), new Object[] { sender, e });
			} else {
				// Re-reads the document's ImageView so the current cine frame is what gets drawn.
				if (_displayControl.Document != null) {
					_displayControl.ImageView = ((ImageDocumentViewModel)_displayControl.Document).ImageView;
				} else {
					_displayControl.ImageView = null;
				}
			}
		}

		void OnImageViewChanged(object sender, EventArgs e) {
			// Off the UI thread the call is re-invoked synchronously; on it, nothing further is
			// done.
			if (InvokeRequired) {
				Invoke(new EventHandler(OnImageViewChanged), new Object[] { sender, e });
			}
		}

		private void OnDocumentChanged(IHangingProtocolControl sender, DicomDocument lastDocument) {
			DicomImageDocumentViewModel newDoc = sender.Document as DicomImageDocumentViewModel;
			// Moves the FramesChanged subscription from the old document to the new one, so only
			// the shown document drives OnFramesChanged.
			ICineable cineable = lastDocument as ICineable;
			if (cineable != null) {
				cineable.FramesChanged -= OnFramesChanged; // un-register old document
			}
			cineable = newDoc;
			if (cineable != null) {
				cineable.FramesChanged += OnFramesChanged;
			}

			// The cine controller is set before the slab controller and before DocumentChanged is
			// raised, so subscribers see the new cine state.
			UpdateCineController(sender);
			UpdateSlabController( );

			FireDocumentChangedEvent(lastDocument);

			if (_cinesStarted && _autoStartCines) {
				StartCine(_autoStartCines);
			}
		}

        void OnActionButtonClicked(object sender, ActionButtonClickEventArgs e)
	    {
	        if (ActionButtonClicked != null) {
	            ActionButtonClicked(sender, e);
	        }

		}

		private void OnCineControllerLoadChanged( ) {
			// need to invoke onto UI thread
			if (this.InvokeRequired) {
				// Queued with BeginInvoke rather than Invoke, so the loading thread does not wait
				// on the UI.
				this.BeginInvoke((MethodInvoker)delegate( ) { OnCineControllerLoadChanged( ); });
			} else {
				if (!_cineController.Loading) {
					// The spinner is hidden only once loading has finished; the layout is redone
					// either way.
					_loadingPictureBox.Hide( );
				}
				UpdateDisplayRects( );
			}
		}

		private void OnCineControllerSlowLoad( ) {
			if (this.InvokeRequired) {
				this.BeginInvoke((MethodInvoker)delegate( ) { OnCineControllerSlowLoad( ); });
			} else {
				if (_cineController.Loading) {
					// Shown only if loading is still going when the slow-load notice arrives.
					_loadingPictureBox.Show( );
				}
				UpdateDisplayRects( );
			}
		}

		#endregion // Public Member Functions and Properties

		#region Control methods

		protected override void OnResize(EventArgs e) {
			// Centers the 32-pixel spinner, or shrinks it to fit a smaller control; for example,
			// width 200 gives Left 84 and width 20 gives Left 0 and Width 20.
			if (this.Width < 32) {
				_loadingPictureBox.Left = 0;
				_loadingPictureBox.Width = this.Width;
			} else {
				_loadingPictureBox.Width = 32;
				_loadingPictureBox.Left = (this.Width - _loadingPictureBox.Width) / 2;
			}

			if (this.Height < 32) {
				_loadingPictureBox.Top = 0;
				_loadingPictureBox.Height = this.Height;
			} else {
				_loadingPictureBox.Height = 32;
				_loadingPictureBox.Top = (this.Height - _loadingPictureBox.Height) / 2;
			}

			UpdateDisplayRects( );
			base.OnResize(e);
		}

		protected override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);

			// Returns early once DisposeResources has cleared the panel.
			if (_vcrControls == null) {
				return;
			}

			if (this.IsCineable) {
				if (!_vcrControls.Enabled || !_vcrControls.Visible) {
					_vcrControls.Enabled = _vcrControls.Visible = true;
				}
			} else {
				_vcrControls.Enabled = _vcrControls.Visible = false;
			}
		}

		/// <summary>
		/// This assumes the VCR control will be at the bottom of this control and the ImageControl will occupy the rest of
		/// the control
		/// </summary>
		private void UpdateDisplayRects( ) {
			// Each screen is turned into client coordinates and intersected with the client area;
			// only parts with positive size are kept.
			Rectangle[] screens = App.Instance.MainForm.ScreenRects;
			List<Rectangle> rects = new List<Rectangle>( );

			foreach (Rectangle screen in screens) {
				Rectangle interScreenRect = Rectangle.Intersect(this.ClientRectangle, this.RectangleToClient(screen));
				if (interScreenRect.Width > 0 && interScreenRect.Height > 0) {
					rects.Add(interScreenRect);
				}
			}

			// If no screen overlaps and the control is not floating, this stays empty and the
			// image gets zero size.
			Rectangle largestRect = new Rectangle( );
			if (!IsFloating) {
				foreach (Rectangle r in rects) {
					// Picks the largest area; for example, a control spanning 600x400 on one
					// screen and 200x400 on another uses the 600x400 part.
					if (r.Width * r.Height > largestRect.Width * largestRect.Height) {
						largestRect = r;
					}
				}
			} else {
				largestRect = this.ClientRectangle;
			}

			// The VCR panel sits on the client bottom edge and spans the chosen rect's width.
			_vcrControls.Top = this.ClientRectangle.Bottom - _vcrControls.Height;
			_vcrControls.Left = largestRect.Left;
			_vcrControls.Width = largestRect.Width;

			// When the enabled panel overlaps it, the image rect's height is set to the panel's
			// Top value.
			if (_vcrControls.Enabled && largestRect.Bottom > _vcrControls.Top) {
				largestRect.Height = _vcrControls.Top;
			}
			_displayControl.Bounds = largestRect;
		}

		private void PauseCineTick(object o, EventArgs e) {
			// Stops after one tick and releases the end-frame hold.
			_pauseTimer.Stop( );
			_pauseScroll = false;
		}

		private void AdjustCineFrameRate(int delta) {

			// A negative delta raises the rate and a positive one lowers it, kept within 1 to 60;
			// for example, 60 stays at 60 for a negative delta.
			if (delta < 0 && (_cineController.DesiredFramesPerSecond + 1) <= MAXIMUM_FRAME_RATE) {
				_cineController.DesiredFramesPerSecond++;
			} else if (delta > 0 && _cineController.DesiredFramesPerSecond > 0 && (_cineController.DesiredFramesPerSecond - 1) >= MINIMUM_FRAME_RATE) {
				_cineController.DesiredFramesPerSecond--;
			}

		}

		private void DisposeResources( ) {
			//stop cines and dispose.
			if (CinePlaying || CinePaused) {
				StopCine( );
			}
			_cineController.Stop( );
			_cineController.ObjectToCine = null;
			_cineController.FrameChanged -= OnFrameChanged;
			_cineController.Stopped -= OnCineStopped;
			_cineController.Started -= OnCineStarted;
			_cineController.Paused -= OnCinePaused;
			_cineController.ObjectToCineChanged -= OnCineObjectChanged;
			_cineController.Dispose( );
			_cineController = null;
			_vcrControls.Dispose( );
			_vcrControls = null;

			_displayControl.DragOver -= OnDisplayControlDragOver;
			_displayControl.DragDrop -= OnDisplayControlDragDrop;
			_displayControl.DragOpBeginning -= OnDisplayControlDragOperationBeginning;
			_displayControl.DragOpPerformed -= OnDisplayControlDragOperationPerformed;
			_displayControl.DragOpEnded -= OnDisplayControlDragOperationEnded;

			_displayControl.Dispose( );
			Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.UnregisterImageControlForMouseClicks(this._displayControl);
			_displayControl = null;
		} // DisposeResources

		private void UpdateCineController(IHangingProtocolControl control) {
			try {
				// An external controller keeps its own object, playback mode and rate.
				if (!_isExternalCineController) {
					ICineable cineableDoc = control.Document as ICineable;
					// Set Playback mode always, Pref can change and we don't know when
					_cineController.PlaybackMode = this.SeriesControl.DataContext.PreferredPlaybackSequencing;

					// Reset the actual value
					if (cineableDoc != null && cineableDoc.NumFrames > 1) {
						_cineController.ObjectToCine = cineableDoc;
					} else {
						_cineController.ObjectToCine = null;
					}

					if (cineableDoc != null) {
						// The series' recommended rate is used unless DICOM rates are enabled and
						// the image reports a positive rate, which then wins.
						_cineController.DesiredFramesPerSecond = this.SeriesControl.DataContext.RecommendedDisplayFrameRate;
						if (SeriesControl.DataContext.UseDicomFrameRate) {
							ImageDicomFileDocumentViewModel image = _displayControl.ImageView.DicomImage;
							if (image.FramesPerSecond > 0) {
								_cineController.DesiredFramesPerSecond = (uint)image.FramesPerSecond;
							}
						}
					}
				}

				// The VCR panel is toggled for internal and external controllers alike.
				if (this.IsCineable) {
					if (!_vcrControls.Enabled || !_vcrControls.Visible) {
						_vcrControls.Enabled = _vcrControls.Visible = true;
					}
				} else {
					_vcrControls.Enabled = _vcrControls.Visible = false;
				}
				UpdateDisplayRects( );
			} catch (Exception ex) {
				// Attaches the involved objects to an exception report, then rethrows the original
				// exception.
				ex.CreateMeltavexExceptionReport(control, this.SeriesControl, _cineController, _displayControl, _vcrControls);
				throw;
			}
		}

		private void UpdateSlabController( ) {
			if (_vcrControls == null) {
				return;
			}

			if (Document != null && Document.SlabController != null) {
				// Apply slab thickness before hooking up the VCR controls. That way updates to the VCR don't cause OnSlabThicknessChanged to be called
				if (SeriesControl == null || SeriesControl.DataContext == null){
					Document.SlabController.SlabThickness = 1;
				} else {
					Document.SlabController.SlabThickness = (uint)SeriesControl.DataContext.SlabThickness;
				}
				
				// Assigned after the thickness, so that setting the thickness cannot reach the VCR
				// panel.
				_vcrControls.SlabController = Document.SlabController;
			} else {
				_vcrControls.SlabController = null;
			}
		} // UpdateSlabController

		private void OnFramesChanged( ) {
			_vcrControls.OnFramesChanged( );

			uint recommendedDisplayFramerate = SeriesControl.DataContext.RecommendedDisplayFrameRate;
			if (SeriesControl.DataContext.UseDicomFrameRate) {
				ImageDicomFileDocumentViewModel image = _displayControl.ImageView.DicomImage;
				if (image.FramesPerSecond > 0) {
					recommendedDisplayFramerate = (uint)image.FramesPerSecond;
				}
			}

			// Divides the rate by the slab thickness; for example, 30 with thickness 4 gives 7,
			// and thickness 0 keeps 30.
			uint desiredFramesPerSecond = Document.SlabController.SlabThickness == 0 ? recommendedDisplayFramerate : recommendedDisplayFramerate / Document.SlabController.SlabThickness;
			// A quotient of 0, such as 3 with thickness 4, is raised to 1.
			_cineController.DesiredFramesPerSecond = desiredFramesPerSecond == 0 ? 1 : desiredFramesPerSecond;
			_displayControl.ImageView = ((ImageDocumentViewModel)_displayControl.Document).ImageView;
		}

		private void FireDocumentChangedEvent(DicomDocument lastDoc) {
			// Fire off a change event for self
			if (DocumentChanged != null) {
				DocumentChanged(this, lastDoc);
			}
		}

		#endregion // Control methods
		/// <summary>
		/// This control has no hanging-protocol children.
		/// </summary>
		public bool HPHasChildren {
			get { return false; }
		}

		public bool HPVisible {
			get { return Document != null; }
		}

		public System.Windows.Forms.Control Control {
			get { return this; }
		}
		#region IHangingProtocol Members

		/// <summary>
		/// ID is stored on the inner image control.
		/// </summary>
		public int ID {
			get { return _displayControl.ID; }
			set { _displayControl.ID = value; }
		}

		/// <summary>
		/// The constructor sets this to true.
		/// </summary>
		public bool HandleRapidScrollCommand { get; set; }

		public DicomDocument Document {
			get { return _displayControl != null ? _displayControl.Document : null; }
			set {
				if (_displayControl == null) {
					Logging.Default.Warning("ImageDisplayControl.SET_Documnet _displayControl was null.");
					return;
				}
				// Setting the document on the inner control is what leads to OnDocumentChanged
				// here.
				_displayControl.Document = value;
			}
		}
		public event DocumentChangedHandler DocumentChanged;

		/// <summary>
		/// Activation and deactivation need no work in this control.
		/// </summary>
		public void HPActivated(IHangingProtocolControl lastActiveControl) {
		}

		public void HPDeactivated(IHangingProtocolControl newActiveControl) {
		}

		private Pacs.HangingProtocol.ImageBoxControl SeriesControl {
			// The grandparent control when it is an ImageBoxControl, otherwise null.
			get { return Parent != null ? Parent.Parent as Pacs.HangingProtocol.ImageBoxControl : null; }
		}

		#endregion

		#region Component Designer generated code

		/// <summary> Clean up any resources being used. </summary>
		protected override void Dispose(bool disposing) {
			// DisposeResources runs only on explicit disposal, after the designer components are
			// disposed.
			if (disposing) {
				if (components != null) {
					components.Dispose( );
				}
				DisposeResources( );
			}
			base.Dispose(disposing);
		}

		/// <summary> Required method for Designer support - do not modify the contents of this method with the code editor. </summary>
		private void InitializeComponent( ) {
			this._loadingPictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this._loadingPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// _loadingPictureBox
			// 
			this._loadingPictureBox.Image = global::Meltavex.Applications.PacsViewer.Resources.MainForm_MainMenu.loading;
			this._loadingPictureBox.Location = new System.Drawing.Point(3, 3);
			this._loadingPictureBox.Name = "_loadingPictureBox";
			this._loadingPictureBox.Size = new System.Drawing.Size(32, 32);
			this._loadingPictureBox.TabIndex = 0;
			this._loadingPictureBox.TabStop = false;
			this._loadingPictureBox.BackColor = System.Drawing.Color.Transparent;
			this._loadingPictureBox.Hide();
			// 
			// ImageDisplayControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._loadingPictureBox);
			this.Name = "ImageDisplayControl";
			((System.ComponentModel.ISupportInitialize)(this._loadingPictureBox)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
