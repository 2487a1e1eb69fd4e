/*
 * The controller moves a camera along a path whose length is in millimetres, but it never stores a
 * live position. It keeps an anchor, made of a last position and a timestamp, and works out the
 * current position on demand from the elapsed time, the speed and the direction. A background
 * thread starts in the constructor. While the camera moves, that thread calls OnTick about
 * TargetFps times a second, and OnTick raises CurrentPosition, passing through
 * SynchronizationObject when that is needed. Listeners that read CurrentPosition run
 * UpdatePosition, which clamps the position at either end and then pauses, or reverses and flips
 * the camera. Any change of speed or direction first calls SavePosition, which folds the movement
 * so far into the anchor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace Meltavex.PACS.Graphics.Drawing.RegionGrowing
{
    public class EndoscopicCameraController : Component, INotifyPropertyChanged
    {

        #region Fields

        /// <summary>
        /// Static, so every controller instance shares this lock. OnTick holds it while it waits
        /// for the marshalled call, so ticks from several controllers reach the synchronization
        /// thread one at a time.
        /// </summary>
        private static object _tickLock = new object();

        private SortableBindingList<Bookmark> _bookmarks;
        private bool _bounce = true;
        private EndoscopicDirection _cameraDirection;
        private double _fovDegrees = 90;
        private bool _hideCurrentPath = false;

        private bool _isPanorama = false;
        /// <summary>
        /// Together with _lastTime this forms the anchor. The position is _lastPosition plus or
        /// minus _mmPerSec times the seconds since _lastTime, so the two fields must always be
        /// updated together.
        /// </summary>
        private double _lastPosition;
        /// <summary>
        /// Holds the last direction that was not Paused, so that setting MovementPaused to false
        /// resumes that direction.
        /// </summary>
        private MovementType _lastMovement = MovementType.Forward;
        private DateTime _lastTime = DateTime.UtcNow;
        /// <summary>
        /// The number of milliseconds OnTick sleeps before each tick it has to marshal.
        /// </summary>
        private double _minSleepMS = 20;
        private MovementType _movementDirection;
        private double _mmPerSec = 10;
        private System.Threading.Thread _thread;
        private double _targetFps = 20.0;
        /// <summary>
        /// Until TotalLengthMM is set, positions are clamped to the range from 0 to 1.
        /// </summary>
        private double _totalLengthMM = 1;


        /// <summary>
        /// The UI-side delegate in OnTick sets this event, and the background thread waits on it.
        /// </summary>
        protected System.Threading.ManualResetEvent _resetEvent = new System.Threading.ManualResetEvent(false);
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// The thread runs from construction until Dispose aborts it. Because it is a background
        /// thread, it does not keep the process alive.
        /// </summary>
        public EndoscopicCameraController()
        {
            _thread = new System.Threading.Thread(BackgroundThread);
            _thread.Name = "EndoscopicCameraController";
            _thread.IsBackground = true;
            _thread.Start();
        }
        #endregion

        #region Public Properties
        public SortableBindingList<Bookmark> Bookmarks
        {
            get { return _bookmarks; }
            set
            {
                _bookmarks = value;
                OnPropertyChanged("Bookmarks");
            }
        }

        public ColonFinderModel ColonFinder { get; set; }

        public bool Bounce
        {
            get { return _bounce; }
            set
            {
                if (_bounce != value)
                {
                    _bounce = value;
                    OnPropertyChanged("Bounce");
                }
            }
        }

        /// <summary>
        /// The position of the camera in MM
        /// </summary>
        public double CurrentPosition
        {
            get
            {
                // Reading this is not free of side effects. At either end, UpdatePosition
                // re-anchors the position and may change MovementDirection and CameraDirection.
                return UpdatePosition();
            }
            set
            {
                // While paused, the value becomes the new anchor and a change is raised only if it
                // differs. While moving, the value is clamped and re-anchored without an event,
                // because the background tick raises CurrentPosition.
                if (this.MovementDirection == MovementType.Paused) //save this time if we're not moving
                {

                    if (_lastPosition != value)
                    {
                        _lastPosition = value;
                        _lastTime = DateTime.UtcNow;
                        OnPropertyChanged("CurrentPosition");
                    }

                }
                else //during movement, we cant update the position while its moving without messing it up, so we only change the last position
                {
                    // Example with TotalLengthMM of 500: a value of 620 is stored as 500, and a
                    // value of -3 is stored as 0.
                    _lastPosition = Math.Max(0, Math.Min(_totalLengthMM, value));
                    _lastTime = DateTime.UtcNow;
                }
            }
        }

        /// <summary>
        /// The total length of the colon in MM
        /// </summary>
        public double TotalLengthMM
        {
            get
            {
                return _totalLengthMM;
            }
            set
            {
                if (_totalLengthMM != value)
                {
                    _totalLengthMM = value;
                    // The result is thrown away. The call is there so that a position now past the
                    // new length is clamped and the bounce or pause rule is applied.
                    UpdatePosition();
                    OnPropertyChanged("TotalLengthMM");
                }
            }
        }

        /// <summary>
        /// How fast the camera moves
        /// </summary>
        public double MMPerSec
        {
            get
            {
                return _mmPerSec;
            }
            set
            {
                if (_mmPerSec != value)
                {
                    // Elapsed time must be counted at the old speed first. Example: the anchor is
                    // 100 mm, the speed is 10 mm/s and 3 s have passed, so 130 mm is saved.
                    // Without this call, a new speed of 20 would give 100 + 20×3 = 160.
                    SavePosition();
                    _mmPerSec = value;
                    OnPropertyChanged("MMPerSec");
                    OnPropertyChanged("MovementMMPerSec");
                    OnPropertyChanged("MovementCMPerSec");
                }
            }
        }

        /// <summary>
        /// The target FPS
        /// </summary>
        public double TargetFps
        {
            get
            {
                return _targetFps;
            }
            set
            {
                if (_targetFps != value)
                {
                    _targetFps = value;
                    OnPropertyChanged("TargetFps");
                }
            }
        }

        /// <summary>
        /// The current rendering FPS (averaged over several frames)
        /// </summary>
        public double AverageFps { get; set; }

        /// <summary>
        /// Which direction the camera is moving
        /// </summary>
        public MovementType MovementDirection
        {
            get
            {
                return _movementDirection;
            }
            set
            {
                if (_movementDirection != value)
                {
                    // This folds the movement so far into the anchor using the old direction,
                    // before the new direction takes effect.
                    SavePosition();
                    MovementType oldval = _movementDirection;
                    _movementDirection = value;
                    OnPropertyChanged("MovementDirection");
                    OnPropertyChanged("MovementMMPerSec");
                    OnPropertyChanged("MovementCMPerSec");
                    // Each bool wrapper is notified when either the old value or the new value
                    // involves it, because both of those wrappers change.
                    if (value == MovementType.Forward || oldval == MovementType.Forward)
                    {
                        OnPropertyChanged("MovementForward");
                    }

                    if (value == MovementType.Reverse || oldval == MovementType.Reverse)
                    {
                        OnPropertyChanged("MovementReverse");
                    }

                    if (value == MovementType.Paused || oldval == MovementType.Paused)
                    {
                        OnPropertyChanged("MovementPaused");
                    }

                    if (value != MovementType.Paused)
                    {
                        _lastMovement = value;
                    }

                    // Starting movement in any direction hides the spline paths. Pausing does not
                    // show them again.
                    if (_movementDirection != MovementType.Paused)
                    {
                        this.HidePath = true;
                    }
                }
            }
        }

        /// <summary>
        /// Which direction the camera is pointing
        /// </summary>
        public EndoscopicDirection CameraDirection
        {
            get
            {
                return _cameraDirection;
            }
            set
            {
                if (_cameraDirection != value)
                {
                    var old = _cameraDirection;
                    _cameraDirection = value;
                    OnPropertyChanged("CameraDirection");
                    // The camera bool for the old direction and the one for the new direction both
                    // change, so each of them is notified.
                    if (old == EndoscopicDirection.Backward || value == EndoscopicDirection.Backward)
                        OnPropertyChanged("CameraBackward");
                    if (old == EndoscopicDirection.Down || value == EndoscopicDirection.Down)
                        OnPropertyChanged("CameraDown");
                    if (old == EndoscopicDirection.Forward || value == EndoscopicDirection.Forward)
                        OnPropertyChanged("CameraForward");
                    if (old == EndoscopicDirection.Left || value == EndoscopicDirection.Left)
                        OnPropertyChanged("CameraLeft");
                    if (old == EndoscopicDirection.Right || value == EndoscopicDirection.Right)
                        OnPropertyChanged("CameraRight");
                    if (old == EndoscopicDirection.Up || value == EndoscopicDirection.Up)
                        OnPropertyChanged("CameraUp");
                }
            }
        }

        /// <summary>
        /// Thread synchonization hook
        /// </summary>
        public ISynchronizeInvoke SynchronizationObject { get; set; }

        /// <summary>
        /// If the camera is not panorama
        /// </summary>
        public bool IsEndoscopic
        {
            get
            {
                // This has no field of its own and is always the inverse of IsPanorama.
                return !IsPanorama;
            }
            set
            {
                IsPanorama = !value;
            }
        }

        public bool IsPanorama
        {
            get
            {
                return _isPanorama;
            }
            set
            {
                if (_isPanorama != value)
                {
                    _isPanorama = value;

                    OnPropertyChanged("IsPanorama");
                    OnPropertyChanged("IsEndoscopic");
                }
            }
        }

        /// <summary>
        /// The current FOV in degrees
        /// </summary>
        public double FOVDegrees
        {
            get
            {
                return _fovDegrees;
            }
            set
            {
                if (_fovDegrees != value)
                {
                    _fovDegrees = value;
                    OnPropertyChanged("FOVDegrees");
                }
            }
        }

        /// <summary>
        /// Hides the current paths
        /// </summary>
        public bool HidePath
        {
            get
            {
                return _hideCurrentPath;
            }
            set
            {
                if (_hideCurrentPath != value)
                {
                    _hideCurrentPath = value;

                    // ColonFinder must be set. Each spline switches between no views and
                    // GroupMprOrtho, and then fires its top scene's ChangeSignal so that the scene
                    // redraws.
                    foreach (var splineData in ColonFinder.Splines)
                    {
					    if (_hideCurrentPath)
					    {
						    splineData.SplineModel.VisibleViews = FixedView.None;
					    }
					    else
					    {
						    splineData.SplineModel.VisibleViews = FixedView.GroupMprOrtho;
					    }

						var scene = splineData.SplineModel.TopModel as SceneModel;
						scene.ChangeSignal.Fire(null, false);
					}

                    OnPropertyChanged("HidePath");
                }
            }
        }

        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Movement Properties
        public bool MovementForward
        {
            get { return _movementDirection == MovementType.Forward; }
            // Setting this to false pauses the camera, even if it is moving in reverse.
            set { MovementDirection = value ? MovementType.Forward : MovementType.Paused; }
        }

        public bool MovementReverse
        {
            get { return _movementDirection == MovementType.Reverse; }
            set { MovementDirection = value ? MovementType.Reverse : MovementType.Paused; }

        }

        public bool MovementPaused
        {
            get { return _movementDirection == MovementType.Paused; }
            // Setting this to false resumes _lastMovement, which is Forward if the camera has
            // never moved.
            set { MovementDirection = value ? MovementType.Paused : _lastMovement; }
        }
        #endregion
        #region Wrapped properties
        /// <summary>
        /// The camera's movement in terms of MM/sec, counts direction
        /// </summary>
        public double MovementMMPerSec
        {
            // The sign gives the direction: positive means Forward, negative means Reverse and
            // zero means Paused.
            get
            {
                if (_movementDirection == MovementType.Forward)
                    return this.MMPerSec;
                else if (_movementDirection == MovementType.Reverse)
                    return -this.MMPerSec;
                else return 0;
            }
            set
            {
                // The sign picks the direction and the magnitude becomes MMPerSec. For example,
                // -15 gives Reverse at 15 mm/s. Zero only pauses and keeps the stored speed.
                if (value == 0)
                {
                    this.MovementDirection = MovementType.Paused;
                }
                else if (value > 0)
                {
                    this.MovementDirection = MovementType.Forward;
                    this.MMPerSec = value;
                }
                else if (value < 0)
                {
                    this.MovementDirection = MovementType.Reverse;
                    this.MMPerSec = -value;
                }
            }
        }
        /// <summary>
        /// The camera's movement in terms of CM/sec, counts direction
        /// </summary>
        public double MovementCMPerSec
        {
            // Example: moving forward at 25 mm/s gives 2.5, and moving in reverse gives -2.5.
            get { return this.MovementMMPerSec / 10; }
            set { this.MovementMMPerSec = value * 10; }
        }
        #endregion

        #region Camera Wrapper Members

        public bool CameraForward
        {
            get { return this.CameraDirection == EndoscopicDirection.Forward; }
            // Setting this to false picks the opposite member of the pair. The same pairing rule
            // holds for the Left/Right and Up/Down wrappers below.
            set { this.CameraDirection = value ? EndoscopicDirection.Forward : EndoscopicDirection.Backward; }
        }
        public bool CameraBackward
        {
            get { return this.CameraDirection == EndoscopicDirection.Backward; }
            set { this.CameraDirection = value ? EndoscopicDirection.Backward : EndoscopicDirection.Forward; }
        }
        public bool CameraLeft
        {
            get { return this.CameraDirection == EndoscopicDirection.Left; }
            set { this.CameraDirection = value ? EndoscopicDirection.Left : EndoscopicDirection.Right; }

        }
        public bool CameraRight
        {
            get { return this.CameraDirection == EndoscopicDirection.Right; }
            set { this.CameraDirection = value ? EndoscopicDirection.Right : EndoscopicDirection.Left; }
        }
        public bool CameraUp
        {
            get { return this.CameraDirection == EndoscopicDirection.Up; }
            set { this.CameraDirection = value ? EndoscopicDirection.Up : EndoscopicDirection.Down; }

        }
        public bool CameraDown
        {
            get { return this.CameraDirection == EndoscopicDirection.Down; }
            set { this.CameraDirection = value ? EndoscopicDirection.Down : EndoscopicDirection.Up; }

        }
        #endregion

        #region Annotation Commands

        public ICommandContext CommandContext { get; set; }

        /// <summary>
        /// Returns null when there is no CommandContext or the key names no command, and the
        /// command properties below then return null too.
        /// </summary>
        protected BoundCommand GetBoundCommand(string key)
        {
            var cmd = StaticCommandManager.GetCommand(key);
            if(CommandContext == null || cmd == null)
                return null;
            return new BoundCommand(cmd, this.CommandContext);
        }

        public ICommand AddBookmarkCommand
        {
            get
            {
                return GetBoundCommand("BookmarkPolyp");
            }
        }

        public ICommand RemoveBookmarkCommand
        {
            get
            {
                return GetBoundCommand("DeleteBookmark");
            }
        }

        public ICommand PolypSphereCommand
        {
            get
            {
                return GetBoundCommand("AnnotationSphere");
            }
        }
        public ICommand MeasurePolypCommand
        {
            get
            {
                return GetBoundCommand("MenuItemMeasureLine");
            }
        }
        public ICommand PolypArrowCommand
        {
            get
            {
                return GetBoundCommand("AnnotationArrow");
            }
        }

        private BoundCommand _ptLocalize = null;
        /// <summary>
        /// The command is bound on the first read, and it then re-raises PointCrossLocalize
        /// whenever its appearance changes. The setter uses the _ptLocalize that the getter
        /// creates, so the getter must have been read first. Executing the command only runs when
        /// the wanted value differs from the current Checked state.
        /// </summary>
        public bool PointCrossLocalize
        {
            get
            {
                if (_ptLocalize == null)
                {
                    _ptLocalize = GetBoundCommand("MenuItemPointCrossLocalize");
                    _ptLocalize.AppearanceChanged += (s, e) => OnPropertyChanged("PointCrossLocalize");
                }
                return _ptLocalize.Appearance.HasFlag(CommandAppearance.Checked);
            }
            set
            {
                if (value != _ptLocalize.Appearance.HasFlag(CommandAppearance.Checked))
                {
                    _ptLocalize.Execute();
                }
            }
        }


        #endregion

        #region Methods
        /// <summary>
        /// A null bookmark is ignored. ChangeSignal events are suspended around the position and
        /// camera updates, and they are resumed in finally even if an update throws.
        /// </summary>
        public void GoToBookmark(Bookmark bookmark)
        {
            if (bookmark != null)
            {
                ChangeSignal.SuspendEvents();
                try
                {
                    // This goes through the CurrentPosition setter. While paused it raises a
                    // change, and while moving it only re-anchors, clamped.
                    CurrentPosition = bookmark.Location;
                    if (this.CommandContext != null)
                    {
                        var drawing = this.CommandContext.GetActiveObjects<IDrawingContainer>().FirstOrDefault();
                        if (drawing != null)
                        {
                            drawing.Camera.ToParentTransform = bookmark.CameraTransform;
                            // Applies the bookmark's saved camera transform to the first active
                            // drawing and requests an image-stage redraw.
                            drawing.Scene.ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image, null);
                        }
                    }
                }
                finally
                {
                    ChangeSignal.ResumeEvents();
                }
            }
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// While paused, the loop sleeps one frame period and checks again, for example 50 ms at 20
        /// fps. While moving, it times OnTick and sleeps for the rest of the frame. If OnTick took
        /// 12 ms of a 50 ms frame, the loop sleeps 38 ms. AverageFps is 1000 divided by the timer's
        /// average, so an average of 50 ms gives 20. The catch lets Dispose's Abort end the thread
        /// quietly.
        /// </summary>
        protected void BackgroundThread()
        {
            try
            {
                AveragingTimer timer = new AveragingTimer(0.90f);
                while (true) //run forever
                {
                    if (MovementDirection == MovementType.Paused)
                    {
                        System.Threading.Thread.Sleep((int)(1000 / _targetFps));
                        continue;
                    }

                    timer.Start();
                    OnTick();
                    int sleepTime = (int)Math.Max(0, ((1000.0 / _targetFps) - timer.Elapsed.TotalMilliseconds));
                    if (sleepTime > 0)
                    {
                        System.Threading.Thread.Sleep(sleepTime);
                    }

                    timer.Stop();
                    AverageFps = 1000.0 / timer.Average;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
        }
        /// <summary>
        /// Does nothing when there are no listeners. If no synchronization object is set or no
        /// invoke is required, the event is raised directly. Otherwise, under the shared lock, it
        /// sleeps _minSleepMS, invokes the raise on the synchronization thread and waits for the
        /// event set in the delegate's finally.
        /// </summary>
        protected void OnTick()
        {
            if (PropertyChanged != null)
            {
                if (SynchronizationObject == null || !SynchronizationObject.InvokeRequired)
                {
                    OnPropertyChanged("CurrentPosition");
                }
                else
                {
                    _resetEvent.Reset();
                    lock (_tickLock)
                    {
                        System.Threading.Thread.Sleep((int)_minSleepMS);
                        SynchronizationObject.Invoke((MethodInvoker)delegate
                        {
                            try
                            {
                                OnPropertyChanged("CurrentPosition");
                            }
                            finally
                            {
                                _resetEvent.Set();
                            }
                        }, new object[] { });
                        _resetEvent.WaitOne();
                    }


                }
            }
        }

        /// <summary>
        /// Works out the position from the anchor without re-anchoring, unless it has passed an
        /// end. Example: the anchor is 480, the speed is 10 mm/s, 3 s have passed and the length is
        /// 500. That gives 510, which is clamped to 500. With Bounce the direction becomes Reverse
        /// and the camera flips. Without it the camera pauses.
        /// </summary>
        protected double UpdatePosition()
        {
            double position = _lastPosition;
            DateTime currentTime = DateTime.UtcNow;
            var delta = _mmPerSec * (currentTime - _lastTime).TotalSeconds;

            if (_movementDirection == MovementType.Forward)
            {
                position += delta;
            }
            else if (_movementDirection == MovementType.Reverse)
            {
                position -= delta;
            }

            if (position < 0)
            {
                position = 0;
                // Re-anchoring before changing MovementDirection means the SavePosition inside
                // that setter starts at the clamped end with almost no elapsed time.
                _lastPosition = position;
                _lastTime = currentTime;
                if (_bounce == false)
                {
                    MovementDirection = MovementType.Paused;
                }
                else if (MovementDirection != MovementType.Paused)
                {
                    MovementDirection = MovementType.Forward;
                    FlipCamera();
                }

            }
            else if (position > _totalLengthMM)
            {
                position = _totalLengthMM;
                _lastPosition = position;
                _lastTime = currentTime;
                if (_bounce == false)
                {
                    MovementDirection = MovementType.Paused;
                }
                else if (MovementDirection != MovementType.Paused)
                {
                    MovementDirection = MovementType.Reverse;
                    FlipCamera();
                }
            }

            return position;
        }

        /// <summary>
        /// Only the endoscopic mode changes the camera direction. An odd enum value drops by one
        /// and an even value rises by one, so the values swap in pairs: 0 and 1, 2 and 3, and so
        /// on.
        /// </summary>
        protected void FlipCamera()
        {
            if (IsEndoscopic)
            {
                int intDir = (int)this.CameraDirection;
                if (intDir % 2 == 1)
                {
                    intDir--;
                }
                else
                {
                    intDir++;
                }

                this.CameraDirection = (EndoscopicDirection)intDir;
            }
        }

        /// <summary>
        /// Uses the same computation as UpdatePosition, but it always re-anchors to the current
        /// time and only clamps. It never changes the direction or flips the camera.
        /// </summary>
        protected void SavePosition()
        {
            double position = _lastPosition;
            DateTime currentTime = DateTime.UtcNow;
            var delta = _mmPerSec * (currentTime - _lastTime).TotalSeconds;

            if (_movementDirection == MovementType.Forward)
            {
                position += delta;
            }
            else if (_movementDirection == MovementType.Reverse)
            {
                position -= delta;
            }

            if (position < 0)
            {
                position = 0;
            }
            else if (position > _totalLengthMM)
            {
                position = _totalLengthMM;
            }

            _lastPosition = position;
            _lastTime = currentTime;
        }

        /// <summary>
        /// Aborts the background thread, which BackgroundThread catches.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _thread != null)
            {
                _thread.Abort();
                _thread = null;
            }
            base.Dispose(disposing);
        }
        #endregion

    }

}
