/*
 * Provides the cine transport strip for an image box: six buttons, a frame slider, clickable
 * frame-rate and slab-thickness labels that open popup track bars, and a loading indicator, all
 * driving one CineController and one ISlabController. Assigning CineController moves the panel's
 * event handlers from the old controller to the new one. From then on, controller events resync
 * the slider range, the slider value, the grip and the button states, and marshal onto the UI
 * thread where needed. Visibility changes start a shared 50 ms timer that shrinks or grows the
 * panel's height over AnimationFrames ticks. Dispose stops a controller that is not stopped and
 * unhooks every controller handler before releasing the child controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Meltavex.Pacs.Documents.Interfaces;
using Meltavex.Libraries.WindowsControls;


namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// This is a panel shown in the lower left hand corner of an image box
    /// for controlling cine controllers.
    /// </summary>
    internal class VcrPanel : Panel
    {
        /// <summary>
        /// Indicates which button has been pressed.
        /// </summary>
        public enum VcrButton
        {
            /// <summary>
            /// The numeric values double as image-list indices: UpdateButtonStates casts Stop (0)
            /// and Play (1) to int for the play button's ImageIndex, so reordering these members
            /// changes which images are shown.
            /// </summary>
            Stop,
            Play,
            NextFrame,
            PreviousFrame,
            MoveToStartFrame,
            MoveToEndFrame
        }
        /// <summary>
        /// Defines the delegate of what to do when a button is pressed.
        /// </summary>
        public delegate void ButtonPressedHandler(VcrPanel sender, VcrButton button);

        #region Constants

        /// <summary>
        /// The length of a show or hide animation, counted in timer ticks, and the divisor for the
        /// per-tick height step; at the 50 ms interval, 10 ticks span roughly half a second.
        /// </summary>
        private const int AnimationFrames = 10;

        #endregion

        #region -- Non-Public Data Members --

        #region Components
        private ImageList _imageList;
        /// <summary>
        /// The pixel step applied per tick, written only when a hide starts (Height /
        /// AnimationFrames). AnimateShow reuses the last value, so before any hide the show
        /// animation changes the height by 0.
        /// </summary>
        private int _animationSizeChange;
        /// <summary>
        /// One timer serves both directions; _hiding decides which animation each tick runs.
        /// </summary>
        private Timer _animationTimer = new Timer();
        /// <summary>
        /// Countdown of the remaining ticks, reset to AnimationFrames whenever an animation starts
        /// or finishes.
        /// </summary>
        private int _animationCount = AnimationFrames;
        /// <summary>
        /// The size the show animation grows back to. It is captured after construction, at the
        /// start of every hide, and on every size change.
        /// </summary>
        private Size _originalSize = Size.Empty;
        /// <summary>
        /// The direction flag read by OnAnimationTimerTick: true shrinks the panel, false grows it.
        /// </summary>
        private bool _hiding = false;
        #endregion

        /// <summary>
        /// Owns _imageList, which is created with this container, so disposing the container
        /// disposes the image list as well.
        /// </summary>
        private IContainer _components;

        private Label _slabLabel;
        private Label _fpsLabel;
        private Label _loadingLabel;
        /// <summary>
        /// Popup track bar for slab thickness in millimetres (range 0 to 40). It is positioned in
        /// screen coordinates above the slab label when that label is clicked.
        /// </summary>
        private FloatingTrackBar _slabTrack;
        /// <summary>
        /// Frame-index slider whose range runs from MinValue to MinValue + FrameCount - 1, or 0..0
        /// when there are no frames. Its grip is hidden while the controller plays.
        /// </summary>
        private Meltavex.Libraries.WindowsControls.SliderBar _frameSlider;
        /// <summary>
        /// Popup track bar for the desired frames per second. Its range starts at 5 to 60 and is
        /// widened on demand when the label is clicked.
        /// </summary>
        private FloatingTrackBar _fpsTrack;
        private Button _playButton;
        private Button _stopButton;
        private Button _nextButton;
        private Button _previousButton;
        private Button _moveStartButton;
        private Button _moveEndButton;
        private ToolTip _toolTip;

        /// <summary>
        /// The controller the panel drives and listens to; it may be null, and then every transport
        /// button is disabled.
        /// </summary>
        private CineController _cineController;
        private ISlabController _slabController;
        
        #endregion -- Non-Public Data Members --

        public VcrPanel()
        {
            // The timer is configured before InitializeInstance so it exists when visibility
            // changes during layout.
            _animationTimer.Interval = 50;
            _animationTimer.Tick += new EventHandler(OnAnimationTimerTick);
            this.InitializeInstance();
            // Read after InitializeInstance because ApplyResources(this, "cinePanel") sets the
            // panel's size there.
            _originalSize = this.Size;
        }

        #region Properties

        /// <summary>
        /// Swapping the controller detaches all seven handlers from the previous instance first.
        /// Without that, the old controller would keep updating this panel. ShowActualFrameRate(0)
        /// then shows the new controller's desired rate with an actual rate of 0; with a null
        /// controller it leaves the label unchanged.
        /// </summary>
        public CineController CineController
        {
            get
            {
                return _cineController;
            }
            set
            {
                if (_cineController != null)
                {
                    _cineController.Stopped -= new EventHandler(OnCineStopped);
                    _cineController.Started -= new EventHandler(OnCineStarted);
                    _cineController.Paused -= new EventHandler(OnCinePaused);
                    _cineController.FrameChanged -= new EventHandler(OnFrameChanged);
                    _cineController.ObjectToCineChanged -= new EventHandler(OnObjectToCineChanged);
                    _cineController.FrameRateUpdated -= new EventHandler(OnFrameRateUpdated);
                    _cineController.LoadChanged -= new CineController.LoadedDelegate(OnCineLoadChanged);
                }
                _cineController = value;

                if (_cineController != null)
                {
                    _cineController.Stopped += new EventHandler(OnCineStopped);
                    _cineController.Started += new EventHandler(OnCineStarted);
                    _cineController.Paused += new EventHandler(OnCinePaused);
                    _cineController.FrameChanged += new EventHandler(OnFrameChanged);
                    _cineController.ObjectToCineChanged += new EventHandler(OnObjectToCineChanged);
                    _cineController.FrameRateUpdated += new EventHandler(OnFrameRateUpdated);
                    _cineController.LoadChanged += new CineController.LoadedDelegate(OnCineLoadChanged);  
                }
                
                // With a null controller this disables the play, stop, next and previous buttons.
                UpdateButtonStates();
                ShowActualFrameRate(0);

            }
        }

        /// <summary>
        /// The setter remembers whether the cine was Playing. It updates the slab label, then calls
        /// Play again on the same controller. Any state other than Playing leaves prevCineState at
        /// Stopped, so Play is skipped, and a null controller never reaches the Play call.
        /// </summary>
        public ISlabController SlabController
        {
            get
            {
                return _slabController;
            }
            set
            {
                CineController.CineState prevCineState = CineController.CineState.Stopped;
                if (_cineController != null && _cineController.CurrentState == CineController.CineState.Playing)
                {
                    prevCineState = _cineController.CurrentState;
                }
                _slabController = value;

                if (_slabController != null)
                {
                    // The label shows the thickness through the Strings.Millimeter format. It
                    // stays visible and clickable only when the controller reports CanCreateSlabs.
                    _slabLabel.Text = string.Format(Strings.Millimeter, _slabController.SlabThickness);
                    _toolTip.SetToolTip(_slabLabel, string.Format(Strings.SlabThickness_ToolTip, _slabLabel.Text));
                    _slabLabel.Visible = _slabLabel.Enabled = _slabController.CanCreateSlabs;
                }
                else
                {
                    // Without a slab controller the label is hidden, so OnSlabLabelClick cannot
                    // open the track.
                    _slabLabel.Visible = _slabLabel.Enabled = false;
                }

                if (prevCineState == CineController.CineState.Playing)
                {
                    _cineController.Play();
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Becoming visible starts the grow animation. Becoming hidden records the current size and
        /// a per-tick step of Height / AnimationFrames using integer division. For example, a
        /// height of 45 gives a step of 4, and any height under 10 gives 0.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                _hiding = false;
                _animationCount = AnimationFrames;
                _animationTimer.Start();
            }
            else
            {
                _hiding = true;
                _originalSize = this.Size;
                _animationSizeChange = this.Size.Height / AnimationFrames;
                _animationCount = AnimationFrames;
                _animationTimer.Start();
            }

        }

        /// <summary>
        /// Rebuilds the slider range from the controller's frame count. For example, with MinValue
        /// 0 and 25 frames, MaxValue becomes 24; with 0 frames it becomes 0. It then moves the
        /// slider to the current frame and refreshes the button states. It does nothing without a
        /// controller.
        /// </summary>
        public void OnFramesChanged()
        {
            if (_cineController != null)
            {
                _frameSlider.MaxValue = (_cineController.FrameCount == 0) ? 0 : _frameSlider.MinValue + (_cineController.FrameCount - 1);
                _frameSlider.Value = _cineController.CurrentFrame;
                // Clamps the value when the controller's current frame lies past the new range.
                if (_frameSlider.Value > _frameSlider.MaxValue)
                {
                    _frameSlider.Value = _frameSlider.MaxValue;
                }
                _frameSlider.Refresh();
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// LoadChanged carries no arguments, so the handler reads Loading here. CineLoadChanged
        /// then marshals the update onto the UI thread.
        /// </summary>
        void OnCineLoadChanged()
        {
            this.CineLoadChanged(_cineController.Loading);
        }
        #endregion

        #region -- Private Event Handling --        

        private void OnAnimationTimerTick(object sender, EventArgs e)
        {
            if (_hiding)
            {
                this.AnimateHide();
            }
            else
            {
                this.AnimateShow();
            }
        }

        /// <summary>
        /// Stopped and Paused show the slider grip; Started hides it while the cine plays.
        /// </summary>
        private void OnCineStopped(Object sender, EventArgs e)
        {
            _frameSlider.ShowGrip = true;
            UpdateButtonStates();
        }

        private void OnCineStarted(Object sender, EventArgs e)
        {
            _frameSlider.ShowGrip = false;
            UpdateButtonStates();
        }
        private void OnCinePaused(Object sender, EventArgs e)
        {
            _frameSlider.ShowGrip = true;
            UpdateButtonStates();
        }

        /// <summary>
        /// The controller can raise FrameChanged off the UI thread, so the call is re-posted
        /// asynchronously through BeginInvoke. On the UI thread the slider is written only when it
        /// differs from the current frame.
        /// </summary>
        private void OnFrameChanged(Object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(this.OnFrameChanged), sender, e);
            }
            else
            {
                if (_cineController != null)
                {
                    if (_frameSlider.Value != _cineController.CurrentFrame)
                    {
                        // The range only grows here. For example, with MaxValue 24, a frame count
                        // of 30 raises it to 29; a smaller count leaves the range unchanged.
                        if (_cineController.FrameCount > _frameSlider.MaxValue)
                        {
                            _frameSlider.MaxValue = (_cineController.FrameCount == 0) ? 0 : _frameSlider.MinValue + (_cineController.FrameCount - 1);
                        }
                        _frameSlider.Value = _cineController.CurrentFrame;
                    }
                }
            }
        }

        /// <summary>
        /// A new object to cine resets the whole slider range and position, unlike OnFrameChanged,
        /// which can only widen it.
        /// </summary>
        private void OnObjectToCineChanged(Object sender, EventArgs e)
        {
            if (_cineController != null)
            {
                _frameSlider.MaxValue = (_cineController.FrameCount == 0) ? 0 : _frameSlider.MinValue + (_cineController.FrameCount - 1);
                _frameSlider.Value = _cineController.CurrentFrame;
                if (_frameSlider.Value > _frameSlider.MaxValue)
                {
                    _frameSlider.Value = _frameSlider.MaxValue;
                }
                _frameSlider.Refresh();
                UpdateButtonStates();
            }
        }

        void OnFrameRateUpdated(object sender, EventArgs e)
        {
            if (_cineController != null)
            {
                // ShowActualFrameRate marshals synchronously if this event arrives off the UI
                // thread.
                ShowActualFrameRate(_cineController.CurrentFramesPerSecond);
            }
        }

        /// <summary>
        /// A seek is sent to the controller only when it is not playing. While it plays, the slider
        /// follows the controller through OnFrameChanged, and any ValueChanged raised by that
        /// following must not be fed back into SetFrame.
        /// </summary>
        private void OnFrameSliderValueChanged(Object sender, EventArgs e)
        {
            UpdateButtonStates();
            if (_cineController != null && _cineController.CurrentState != CineController.CineState.Playing)
            {
                _cineController.SetFrame(_frameSlider.Value);
            }
            _frameSlider.Refresh();
        }

        /// <summary>
        /// Toggles between play and pause depending on the controller's current state.
        /// </summary>
        private void OnPlayButtonClicked(object sender, EventArgs e)
        {
            ProcessPlayButtonPress();
        }

        /// <summary>
        /// The transport handlers below forward straight to the controller and ignore clicks when
        /// there is none.
        /// </summary>
        void OnStopButtonClicked(object sender, EventArgs e)
        {
            if (_cineController != null)
            {
                _cineController.Stop();
            }
        }

        void OnNextButtonClicked(object sender, EventArgs e)
        {
            if (_cineController != null)
            {
                _cineController.NextFrame();
            }
        }

        void OnPreviousButtonClicked(object sender, EventArgs e)
        {
            if (_cineController != null)
            {
                _cineController.PreviousFrame();
            }
        }

        void OnMoveStartButtonClicked(object sender, EventArgs e)
        {
            if (_cineController != null)
            {
                _cineController.MoveToStart();
            }
        }

        void OnMoveEndButtonClicked(object sender, EventArgs e)
        {
            if (_cineController != null)
            {
                _cineController.MoveToEnd();
            }
        }

        /// <summary>
        /// Re-raises a child's mouse-up as the panel's own, so MouseUp subscribers on the panel
        /// also see releases over children. The coordinates stay relative to the child control. The
        /// stop button is not wired to this handler.
        /// </summary>
        void OnChildMouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(e);
        }
            
        private void OnSlabTrackValueChanged(object sender, EventArgs e)
        {
            // The label text here uses a literal "{0}mm" format, while the SlabController setter
            // uses Strings.Millimeter. The uint cast relies on the track's minimum of 0.
            FloatingTrackBar track = sender as FloatingTrackBar;
            if (track != null && _slabController != null)
            {
                _slabLabel.Text = string.Format("{0}mm", track.Value);
                _toolTip.SetToolTip(_slabLabel, string.Format(Strings.SlabThickness_ToolTip, _slabLabel.Text));
                _slabLabel.Refresh();
                // The label and tooltip are updated before the new thickness is pushed to the slab
                // controller.
                _slabController.SlabThickness = (uint)track.Value;
            }
        }

        private void OnFPSTrackValueChanged(object sender, EventArgs e)
        {
            FloatingTrackBar track = sender as FloatingTrackBar;
            // After setting the desired rate, the label is redrawn with the controller's current
            // actual rate.
            if (track != null && _cineController != null)
            {
                _cineController.DesiredFramesPerSecond = (uint)track.Value;
                ShowActualFrameRate(_cineController.CurrentFramesPerSecond);
            }
        }

        /// <summary>
        /// Opens the slab popup only when it is not already showing and a slab controller exists.
        /// PointToScreen converts the label's location within the panel to screen coordinates. The
        /// track's bottom edge is then placed at the label's top. For example, a label at screen
        /// (200, 500) gives bounds (200, 400, 30, 100).
        /// </summary>
        private void OnSlabLabelClick(object sender, EventArgs e)
        {
            if (!_slabTrack.Visible && _slabController != null)
            {
                Point cinePoint = this.PointToScreen(_slabLabel.Location);
                _slabTrack.Value = (int)_slabController.SlabThickness;
                _slabTrack.Show();
                _slabTrack.Bounds = new Rectangle(cinePoint.X, cinePoint.Y - _slabTrack.Height, 30, 100);
            }
        }

        private void OnFPSLabelClick(object sender, EventArgs e)
        {
            // The track range is widened to include the controller's desired rate, so the Value
            // assignment stays within Minimum..Maximum. For example, a desired rate of 2 lowers
            // Minimum to 2 and 90 raises Maximum to 90. The range is never narrowed back.
            if (!_fpsTrack.Visible && _cineController != null)
            {
                if (_cineController.DesiredFramesPerSecond < _fpsTrack.Minimum)
                {
                    _fpsTrack.Minimum = (int)_cineController.DesiredFramesPerSecond;
                }

                if (_cineController.DesiredFramesPerSecond > _fpsTrack.Maximum)
                {
                    _fpsTrack.Maximum = (int)_cineController.DesiredFramesPerSecond;
                }
                Point cinePoint = this.PointToScreen(_fpsLabel.Location);
                _fpsTrack.Value = (int)_cineController.DesiredFramesPerSecond;
                _fpsTrack.Show();
                _fpsTrack.Bounds = new Rectangle(cinePoint.X, cinePoint.Y - _fpsTrack.Height, 30, 100);
            }
        }

        /// <summary>
        /// Gives the fps label whatever width is left beyond MinimumSize, which is the slider plus
        /// the six buttons. Example with a minimum of 300 and a label minimum of 60: a label at 60
        /// in a panel of 340 shrinks to 40; a panel of 290 gives 0; a panel of 400 restores 60. A
        /// label at 40 in a panel of 350 becomes 50.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (this.MinimumSize.Width + _fpsLabel.Width > this.Width)
            {
                if (this.MinimumSize.Width >= this.Width)
                {
                    _fpsLabel.Width = 0;
                }
                else
                {
                    _fpsLabel.Width = this.Width - this.MinimumSize.Width;
                }
            }
            else if (this.Width >= this.MinimumSize.Width + _fpsLabel.MinimumSize.Width)
            {
                _fpsLabel.Width = _fpsLabel.MinimumSize.Width;
            }
            else
            {
                _fpsLabel.Width = this.Width - this.MinimumSize.Width;
            }

            base.OnSizeChanged(e);
            // Runs on every resize, including the height steps of the animations, so _originalSize
            // tracks the latest size.
            _originalSize = this.Size;
        }
        #endregion -- Private Event Handling --

        /// <summary>
        /// BeginInvoke posts the update without blocking the calling thread. The loading label is
        /// visible exactly while the controller reports loading.
        /// </summary>
        void CineLoadChanged(bool cineLoading)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(CineLoadChanged), cineLoading);
            }
            else
            {
                if (cineLoading)
                {
                    _loadingLabel.Visible = true;
                }
                else
                {
                    _loadingLabel.Visible = false;
                }
            }
        }

        #region -- Private Methods --


        /// <summary>
        /// Grows the height by the recorded step each tick. The animation stops once the countdown
        /// goes below zero or the height reaches _originalSize, and the countdown is reset for the
        /// next run.
        /// </summary>
        private void AnimateShow()
        {
            this.Height += _animationSizeChange;
            _animationCount--;
            if (_animationCount < 0 || this.Height >= _originalSize.Height)
            {
                _animationCount = AnimationFrames;
                _animationTimer.Stop();
            }
        }

        /// <summary>
        /// Shrinks the height by the step each tick. Counting down from 10 to -1 takes 11 ticks,
        /// after which the panel is made invisible and the timer stops. For example, a step of 4
        /// removes up to 44 pixels, within the limit set by MinimumSize.
        /// </summary>
        private void AnimateHide()
        {
            this.Height -= _animationSizeChange;
            _animationCount--;
            if (_animationCount < 0)
            {
                this.Visible = false;
                _animationCount = AnimationFrames;
                _animationTimer.Stop();
            }
        }




        #region IDisposable Members

        /// <summary>
        /// A controller that is playing or paused is stopped first. The same seven handlers
        /// attached by the CineController setter are then removed, and the reference is cleared.
        /// The buttons and slider lose their handlers before being disposed, and _components
        /// disposes the image list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_cineController != null)
                {
                    if (_cineController.CurrentState != CineController.CineState.Stopped)
                    {
                        _cineController.Stop();
                    }
                    _cineController.Stopped -= new EventHandler(OnCineStopped);
                    _cineController.Started -= new EventHandler(OnCineStarted);
                    _cineController.Paused -= new EventHandler(OnCinePaused);
                    _cineController.FrameChanged -= new EventHandler(OnFrameChanged);
                    _cineController.ObjectToCineChanged -= new EventHandler(OnObjectToCineChanged);
                    _cineController.FrameRateUpdated -= new EventHandler(OnFrameRateUpdated);
                    _cineController.LoadChanged -= new CineController.LoadedDelegate(OnCineLoadChanged);
                    _cineController = null;
                }


                _playButton.Click -= new EventHandler(OnPlayButtonClicked);
                _playButton.Dispose();
                _playButton = null;

                _stopButton.Click -= new EventHandler(OnStopButtonClicked);
                _stopButton.Dispose();
                _stopButton = null;

                _nextButton.Click -= new EventHandler(OnNextButtonClicked);
                _nextButton.Dispose();
                _nextButton = null;

                _previousButton.Click -= new EventHandler(OnPreviousButtonClicked);
                _previousButton.Dispose();
                _previousButton = null;

                _moveStartButton.Click -= new EventHandler(OnMoveStartButtonClicked);
                _moveStartButton.Dispose();
                _moveStartButton = null;

                _moveEndButton.Click -= new EventHandler(OnMoveEndButtonClicked);
                _moveEndButton.Dispose();
                _moveEndButton = null;

                _frameSlider.ValueChanged -= new EventHandler(OnFrameSliderValueChanged);
                _frameSlider.Dispose();
                _frameSlider = null;

                _components.Dispose();
                _components = null;

                // The tooltip is checked for null before it is disposed.
                if (_toolTip != null)
                {
                    _toolTip.Dispose();
                    _toolTip = null;
                }

            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Builds every child control. Sizes, locations and images come from the resource set of
        /// TiledImageBox, under keys such as "playButton" and "frameSlider". SuspendLayout and
        /// ResumeLayout(false) batch the setup so no layout pass runs per child.
        /// </summary>
        private void InitializeInstance()
        {
            _components = new System.ComponentModel.Container();
            _imageList = new ImageList(_components);
            _loadingLabel = new Label();
            _slabLabel = new Label();
            _fpsLabel = new Label();
            _frameSlider = new SliderBar();
            _playButton = new Button();
            _stopButton = new Button();
            _nextButton = new Button();
            _previousButton = new Button();
            _moveStartButton = new Button();
            _moveEndButton = new Button();
            _toolTip = new ToolTip();
            _fpsTrack = new FloatingTrackBar();
            _slabTrack = new FloatingTrackBar();
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(TiledImageBox));


            this.SuspendLayout();
            // 
            // cineImageList
            // 
            this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("cineImageList.ImageStream")));
            this._imageList.TransparentColor = System.Drawing.Color.Transparent;
            // Images 0 to 5 have empty keys and only index 6 is named. The play button's
            // ImageIndex selects images by the VcrButton casts 0 and 1.
            this._imageList.Images.SetKeyName(0, "");
            this._imageList.Images.SetKeyName(1, "");
            this._imageList.Images.SetKeyName(2, "");
            this._imageList.Images.SetKeyName(3, "");
            this._imageList.Images.SetKeyName(4, "");
            this._imageList.Images.SetKeyName(5, "");
            this._imageList.Images.SetKeyName(6, "StopButton.bmp");
            // 
            // slabLabel
            // 
            resources.ApplyResources(this._slabLabel, "slabLabel");
            this._slabLabel.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this._slabLabel.Name = "slabLabel";
            this._slabLabel.AutoSize = false;
            this._slabLabel.Cursor = Cursors.Hand;
            this._slabLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnChildMouseUp);
            this._slabLabel.Click += new EventHandler(OnSlabLabelClick);
            this._toolTip.SetToolTip(this._slabLabel, string.Format(Strings.SlabThickness_ToolTip, Strings.NotInUse));
            // The size applied from resources becomes the label's minimum.
            this._slabLabel.MinimumSize = this._slabLabel.Size;
            // 
            // fpsLabel
            // 
            resources.ApplyResources(this._fpsLabel, "fpsLabel");
            this._fpsLabel.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this._fpsLabel.Name = "fpsLabel";
            this._fpsLabel.AutoSize = false;
            this._fpsLabel.Cursor = Cursors.Hand;
            this._fpsLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnChildMouseUp);
            this._fpsLabel.Click += new EventHandler(OnFPSLabelClick);
            this._toolTip.SetToolTip(this._fpsLabel, Strings.FPS_ToolTip);
            // OnSizeChanged restores the fps label to this recorded minimum width when there is
            // room.
            this._fpsLabel.MinimumSize = this._fpsLabel.Size;
            // 
            // loadingLabel
            // 
            resources.ApplyResources(this._loadingLabel, "_loadingLabel");
            this._loadingLabel.ForeColor = System.Drawing.Color.White;
            this._loadingLabel.Name = "_loadingLabel";
            this._loadingLabel.AutoSize = false;
            // 
            // frameSlider
            // 
            resources.ApplyResources(this._frameSlider, "frameSlider");
            this._frameSlider.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            // The range is 0..0 until a controller supplies a frame count.
            this._frameSlider.MaxValue = 0;
            this._frameSlider.MinValue = 0;
            this._frameSlider.Name = "frameSlider";
            this._frameSlider.ThumbHeight = 15;
            this._frameSlider.ThumbWidth = 8;
            this._frameSlider.Value = 0;
            this._frameSlider.ValueChanged += new EventHandler(OnFrameSliderValueChanged);
            this._frameSlider.MinimumSize = this._frameSlider.Size;
            this._frameSlider.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnChildMouseUp);
            // 
            // _fpsTrack
            // 
            this._fpsTrack.StartPosition = FormStartPosition.Manual;
            this._fpsTrack.Orientation = System.Windows.Forms.Orientation.Vertical;
            // The default range is 5 to 60 fps with ticks every 5; OnFPSLabelClick can widen it.
            this._fpsTrack.Minimum = 5;
            this._fpsTrack.Maximum = 60;
            this._fpsTrack.TickFrequency = 5;
            this._fpsTrack.TickStyle = TickStyle.BottomRight;
            this._fpsTrack.SmallChange = 1;
            this._fpsTrack.LargeChange = 5;
            this._fpsTrack.ValueChanged += new System.EventHandler(this.OnFPSTrackValueChanged);
            this._fpsTrack.Size = new Size(30, 100);
            // 
            // _slabTrack
            // 
            this._slabTrack.StartPosition = FormStartPosition.Manual;
            this._slabTrack.Orientation = System.Windows.Forms.Orientation.Vertical;
            // Slab thickness is limited to 0 to 40 mm. The lower bound keeps the uint cast in
            // OnSlabTrackValueChanged non-negative.
            this._slabTrack.Minimum = 0;
            this._slabTrack.Maximum = 40;
            this._slabTrack.TickFrequency = 5;
            this._slabTrack.TickStyle = TickStyle.BottomRight;
            this._slabTrack.SmallChange = 1;
            this._slabTrack.LargeChange = 5;
            this._slabTrack.ValueChanged += new System.EventHandler(this.OnSlabTrackValueChanged);
            this._slabTrack.Size = new Size(30, 100);
            // 
            // playButton
            // 
            resources.ApplyResources(this._playButton, "playButton");
            this._playButton.ImageList = this._imageList;
            this._playButton.Name = "playButton";
            this._playButton.Click += new EventHandler(OnPlayButtonClicked);
            this._playButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnChildMouseUp);
            // 
            // stopButton
            // 
            resources.ApplyResources(this._stopButton, "stopButton");
            this._stopButton.ImageList = this._imageList;
            this._stopButton.Name = "stopButton";
            this._stopButton.Click += new EventHandler(OnStopButtonClicked);
            // 
            // nextButton
            // 
            resources.ApplyResources(this._nextButton, "nextButton");
            this._nextButton.ImageList = this._imageList;
            this._nextButton.Name = "nextButton";
            this._nextButton.Click += new EventHandler(OnNextButtonClicked);
            this._nextButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnChildMouseUp);
            // 
            // prevButton
            // 
            resources.ApplyResources(this._previousButton, "prevButton");
            this._previousButton.ImageList = this._imageList;
            this._previousButton.Name = "prevButton";
            this._previousButton.Click += new EventHandler(OnPreviousButtonClicked);
            this._previousButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnChildMouseUp);

            // 
            // gotoStartButton
            // 
            resources.ApplyResources(this._moveStartButton, "gotoStartButton");
            this._moveStartButton.ImageList = this._imageList;
            this._moveStartButton.Name = "gotoStartButton";
            this._moveStartButton.Click += new EventHandler(OnMoveStartButtonClicked);
            this._moveStartButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnChildMouseUp);
            // 
            // gotoEndButton
            // 
            resources.ApplyResources(this._moveEndButton, "gotoEndButton");
            this._moveEndButton.ImageList = this._imageList;
            this._moveEndButton.Name = "gotoEndButton";
            this._moveEndButton.Click += new EventHandler(OnMoveEndButtonClicked);
            this._moveEndButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnChildMouseUp);
            // 
            // VcrPanel
            // 
            this.MinimumSize = new Size(_frameSlider.Width + _playButton.Width
                + _stopButton.Width + _previousButton.Width + _moveStartButton.Width
                + _nextButton.Width + _moveEndButton.Width, _playButton.Height);
            // The panel's MinimumSize, set just above, totals the slider and six button widths at
            // one button's height. Controls added first sit at the front of the z-order, so the
            // loading label is drawn over the others.
            this.Controls.Add(this._loadingLabel);
            this.Controls.Add(this._frameSlider);
            this.Controls.Add(this._slabLabel);
            this.Controls.Add(this._fpsLabel);
            this.Controls.Add(this._playButton);
            this.Controls.Add(this._stopButton);
            this.Controls.Add(this._previousButton);
            this.Controls.Add(this._moveStartButton);
            this.Controls.Add(this._nextButton);
            this.Controls.Add(this._moveEndButton);
            // Applies the panel's own resources after the children are added; the constructor then
            // reads the resulting size into _originalSize.
            resources.ApplyResources(this, "cinePanel");
            this.ResumeLayout(false);

        }



        #endregion -- Non-Public Methods --

        #region -- Delegates --

        /// <summary>
        /// The delegate used by ShowActualFrameRate to re-invoke itself on the UI thread.
        /// </summary>
        private delegate void ShowActualFrameRateDelegate(uint framerate);


        #endregion

        /// <summary>
        /// Stopped and Paused both start playback, while Playing pauses it with Pause(true). Any
        /// other state throws InvalidEnumArgumentException with the state's name. With no
        /// controller nothing happens.
        /// </summary>
        private void ProcessPlayButtonPress()
        {
            if (_cineController != null)
            {
                switch (_cineController.CurrentState)
                {
                    case CineController.CineState.Stopped:
                        _cineController.Play();
                        break;

                    case CineController.CineState.Playing:
                        _cineController.Pause(true);
                        break;

                    case CineController.CineState.Paused:
                        _cineController.Play();
                        break;

                    default:
                        throw new InvalidEnumArgumentException(string.Format(Strings.R_VcrPanel0001, _cineController.CurrentState.ToString()));
                }
            }
        }

        /// <summary>
        /// Unlike the BeginInvoke handlers, this uses Invoke, so a background caller waits until
        /// the label is updated. The label shows the desired rate and the given actual rate through
        /// the Strings.SeriesControl0005 format. It is left unchanged when there is no controller.
        /// </summary>
        private void ShowActualFrameRate(uint frameRate)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ShowActualFrameRateDelegate(ShowActualFrameRate), frameRate);
            }
            else
            {
                if (_cineController != null)
                {
                    _fpsLabel.Text = string.Format(Strings.SeriesControl0005, _cineController.DesiredFramesPerSecond.ToString(), frameRate.ToString());
                    _fpsLabel.Refresh();
                }
            }
        }

        /// <summary>
        /// Stopped disables stop, enables play and shows image 0. Playing enables stop and shows
        /// image 1. Paused shows image 0 and leaves both enabled flags as they were. Next and
        /// previous are enabled unless playing, and the move-to-start and move-to-end buttons are
        /// never changed. Any other state throws, and a null controller disables all four managed
        /// buttons.
        /// </summary>
        private void UpdateButtonStates()
        {
            if (_cineController != null)
            {
                switch (_cineController.CurrentState)
                {
                    case CineController.CineState.Stopped:
                        _stopButton.Enabled = false;
                        _playButton.Enabled = true;
                        _playButton.ImageIndex = (int)VcrButton.Stop;
                        break;

                    case CineController.CineState.Playing:
                        _stopButton.Enabled = true;
                        _playButton.ImageIndex = (int)VcrButton.Play;
                        break;

                    case CineController.CineState.Paused:
                        _playButton.ImageIndex = (int)VcrButton.Stop;
                        break;

                    default:
                        throw new InvalidEnumArgumentException(string.Format(Strings.R_VcrPanel0002, _cineController.CurrentState.ToString()));
                }
                _nextButton.Enabled = _previousButton.Enabled = (_cineController.CurrentState != CineController.CineState.Playing);
            }
            else
            {
                _nextButton.Enabled = _previousButton.Enabled = _stopButton.Enabled = _playButton.Enabled = false;
            }
        }
    }
}
