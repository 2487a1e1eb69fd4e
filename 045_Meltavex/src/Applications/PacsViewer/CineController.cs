/*
 * Drives cine playback of an ICineable frame sequence. One static background thread, shared by
 * every controller, wakes about every 33 ms and marshals the static DoAnimation event onto a
 * hidden control's UI thread. There each playing controller takes the next loader from its
 * VariableBuffer and shows that frame. The first controller constructed starts the thread and the
 * last one disposed ends it, tracked by a locked instance count. A static count of controllers
 * whose buffer is still loading holds back animation for all controllers until it drops to zero.
 * The reported frame rate is a rolling average over 30 ticks, scaled by the buffer increment.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Applications.PacsViewer.DicomViewer.Loaders;
using Meltavex.Common.DicomData;
using Meltavex.Instrumentation;
using Meltavex.Libraries.WindowsControls.Win32;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// CineController 
	/// </summary>
	public class CineController : IDisposable
	{
        /// <summary>
        /// Sign of the frame step: Backward negates the interval in MoveActiveFrame, and Sweeping
        /// mode flips this value itself at either end of the sequence.
        /// </summary>
        public enum CineDirection
        {
            Forward,
            Backward,
        }

        /// <summary>
        /// Stopped resets the buffer and returns to the start frame, while Paused keeps the current
        /// frame and only stops the buffer.
        /// </summary>
        public enum CineState
        {
            Stopped,
            Playing,
            Paused
        };

        /// <summary>
        /// The desired rate is divided by this value to get the buffer increment, so 30 gives 1.0
        /// and 60 gives 2.0.
        /// </summary>
        public const uint DEFAULT_FRAME_RATE = 30;
        public const uint MINIMUM_FRAME_RATE = 1;
        public const uint MAXIMUM_FRAME_RATE = 60; 

        /// <summary>
        /// Animtaion thread nice guy sign is set when last animation controller diposes.
        /// </summary>
        private static bool _endthread = false;

        /// <summary>
        /// Animtaion thread.
        /// </summary>
        private static Thread _mainAnimationThread = null;

        /// <summary>
        /// Static so the single animation thread can tick every live controller; each constructor
        /// subscribes, Dispose unsubscribes, and handlers run on the invoker control's thread.
        /// </summary>
        private static event EventHandler DoAnimation;

        /// <summary>
        /// Taken by the ObjectToCine setter, SetFrame and SetActiveFrame; SetFrame calls
        /// SetActiveFrame while holding it, which works because Monitor locks are reentrant.
        /// </summary>
        private object _cineLock = new object();

        private ICineable _objToCine;

        private uint _desiredFramesPerSecond = DEFAULT_FRAME_RATE;

        private CineDirection _direction;

        /// <summary>
        /// Guards _instanceCount together with thread start and stop, so two controllers
        /// constructed or disposed at once cannot both start or both stop the thread.
        /// </summary>
        private static object _instanceCountSync = new object();

        private static int _instanceCount = 0;

        private CinePlaybackSequencing _playbackMode;

        /// <summary>
        /// Number of controllers whose buffer is loading; the _loading flag makes each controller
        /// add and remove itself once, and any nonzero value makes OnDoAnimation return for every
        /// controller.
        /// </summary>
        private static int _cines = 0;

        #region Frame Rate
        /// <summary>
        /// Array of the frame rates we should consider for normalization
        /// </summary>
        private uint[] _mostRecentFrameRates = new uint[_maximumFrameRates];
        /// <summary>
        /// Also the divisor of the average, so slots that still hold zero pull the average down
        /// until they are written or prefilled with the desired rate.
        /// </summary>
        private const int _maximumFrameRates = 30;

        /// <summary>
        /// The _mostRecentFrameRates index to write to
        /// </summary>
        private int _mostRecentFixedFrameRatesIndex;

        /// <summary>
        /// Resolution we want to request from the OS
        /// </summary>
        private const int _targetResolution = 1;

        /// <summary>
        /// If no resolution, use this.
        /// </summary>
        private const int _defaultResolution = 5;

        /// <summary>
        /// Period passed to TimeBeginPeriod in the constructor and to TimeEndPeriod in Dispose; the
        /// two calls must use the same value.
        /// </summary>
        private uint _timerResolution = _defaultResolution;

        /// <summary>
        /// Ticks counted since Play or since the last FrameRateUpdated raised by OnDoAnimation.
        /// </summary>
        private uint _animationsExecuted;
        #endregion

        /// <summary>
        /// Supplies the loaders that playback shows; its BufferFilled event ends this controller's
        /// loading state.
        /// </summary>
        private VariableBuffer _variableBuffer = new VariableBuffer(15);

        /// <summary>
        /// Created on the main form's thread; Invoke against it runs each animation tick on that
        /// thread.
        /// </summary>
        private static Control _invokerControl;

        /// <summary>
        /// Set only by Pause(true) and cleared by Play.
        /// </summary>
        private bool _manualPause;

        /// <summary>
        /// Makes the check and flip of _loading, together with the matching _cines change, one step
        /// for this instance.
        /// </summary>
        private object _incrementLock = new object();

        private bool _isDisposed;

        /// <summary>
        /// True from StartBufferLoad until BufferLoadStopped.
        /// </summary>
        private bool _loading;

        #region Constructors

        /// <summary>
        /// Registers with the shared animation thread, starts Stopped with a step of 1, raises the
        /// system timer resolution and subscribes to the static tick and to the buffer's events.
        /// </summary>
        public CineController()
        {
            _isDisposed = false;

            // Only the controller that moves the count from 0 to 1 starts the thread.
            lock (_instanceCountSync)
            {
                ++_instanceCount;
                if (1 == _instanceCount)
                {
                    CreateAnimationThread();
                }
            }

            FrameStepInterval = 1;
            CurrentState = CineState.Stopped;

            // Must run before TimeBeginPeriod, since it picks the period that is requested.
            InitTimerResolution();
            Win32API.TimeBeginPeriod(_timerResolution);

            // Seeds both timestamps with the current time so the first frame-rate measurement
            // starts from construction.
            NextFrameTime = LastFrameTime = Win32API.TimeGetTime();

            DoAnimation += new System.EventHandler(OnDoAnimation);
            _variableBuffer.BufferFilled += new VariableBuffer.BufferFilledDelegate(OnBufferFilled);
            _variableBuffer.SlowBufferLoadNotification += new VariableBuffer.BufferFilledDelegate(OnSlowBufferLoad);
        }
        #endregion Constructors

        #region Animation Thread Management

        /// <summary>
        /// The invoker control has to exist before the thread starts because the thread invokes
        /// against it; clearing _endthread lets a thread restarted after an earlier shutdown keep
        /// running.
        /// </summary>
        private void CreateAnimationThread()
        {
            CreateInvokerControl();
            _endthread = false;
            _mainAnimationThread = new Thread(MainAnimationThread);
            _mainAnimationThread.Name = "Main Cine Animation Thread";
            _mainAnimationThread.IsBackground = true;
            _mainAnimationThread.Start();
        }

        /// <summary>
        /// Only signals the thread, which returns at its next check of _endthread; it is not
        /// joined.
        /// </summary>
        private void DestroyAnimationThread()
        {
            if (_mainAnimationThread != null)
            {
                _endthread = true;
                _mainAnimationThread = null;
            }
            DestroyInvokerControl();
        }
        #endregion

        public ICineable ObjectToCine
        {
            get
            {
                return _objToCine;
            }
            set
            {
                lock (_cineLock)
                {
                    // Unregister events from the old object
                    if (_objToCine != null)
                    {
                        _objToCine.FramesChanged -= OnFramesChanged;
                    }

                    // On a new object: clear any loading state, hook FramesChanged, hand the
                    // object to the buffer and start loading, which raises LoadChanged and holds
                    // back animation until BufferFilled.
                    if (_objToCine != value)
                    {
                        _objToCine = value;

                        // We couldn't have been loading.
                        BufferLoadStopped();

                        if (_objToCine != null)
                        {
                            _objToCine.FramesChanged += OnFramesChanged;
                            _variableBuffer.Data = _objToCine;
                            StartBufferLoad();
                        }
                        else
                        {
                            _variableBuffer.Data = null;
                        }

                        // Raised while _cineLock is still held.
                        if (ObjectToCineChanged != null)
                        {
                            ObjectToCineChanged(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        public CinePlaybackSequencing PlaybackMode
        {
            get
            {
                return _playbackMode;
            }
            set
            {
                // Computed before the assignment so that only a real change made while stopped
                // jumps to the new mode's start frame; while playing or paused the frame is kept.
                bool moveToStart = (CineState.Stopped == CurrentState && _playbackMode != value);

                _playbackMode = value;
                _variableBuffer.PlaybackMode = value;

                if (moveToStart)
                {
                    MoveToStart();
                }
            }
        }

        public CineDirection Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                // Same rule as PlaybackMode: a changed direction while stopped moves to the start
                // frame for that direction.
                bool moveToStart = (CineState.Stopped == CurrentState && _direction != value);

                _direction = value;

                if (moveToStart)
                {
                    MoveToStart();
                }
            }
        }

        public int CurrentFrame
        {
            get
            {
                // With nothing attached this reports 0, the same value as the first frame index.
                if (null == _objToCine)
                {
                    return 0;
                }

                return _objToCine.CurrentFrame;
            }
        }

        public CineState CurrentState
        {
            get;
            private set;
        }

        public uint DesiredFramesPerSecond
        {
            get
            {
                return _desiredFramesPerSecond;
            }
            set
            {
                _desiredFramesPerSecond = value;

                // Scale relative to DEFAULT_FRAME_RATE: 15 gives 0.5 and 60 gives 2.0;
                // OnDoAnimation multiplies the measured tick rate by it.
                _variableBuffer.Increment = (float)_desiredFramesPerSecond / DEFAULT_FRAME_RATE;

                // Prefilling the history makes the first averages equal the desired rate; while
                // playing, OnDoAnimation overwrites these slots one tick at a time.
                if (CineState.Playing != CurrentState)
                {
                    // Set the last known frame rate to something.
                    // it will get overridden if the thread si running
                    // when the timer fires.
                    for (int i = 0; i < _mostRecentFrameRates.Length; i++)
                    {
                        _mostRecentFrameRates[i] = _desiredFramesPerSecond;
                    }
                }

                // While playing, OnDoAnimation raises FrameRateUpdated itself every 10 ticks.
                if (CineState.Playing != CurrentState)
                {
                    if (null != FrameRateUpdated)
                    {
                        FrameRateUpdated(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Average tick rate from CalculateFrameRate times the buffer increment.
        /// </summary>
        public uint CurrentFramesPerSecond
        {
            get;
            private set;
        }

        public int FrameCount
        {
            get
            {
                if (null == _objToCine)
                {
                    return 0;
                }

                return _objToCine.NumFrames;
            }
        }

        /// <summary>
        /// Step used by NextFrame, PreviousFrame and MoveToNextFrame; the constructor sets it to 1.
        /// </summary>
        public uint FrameStepInterval
        {
            get;
            set;
        }

        private uint NextFrameTime
        {
            get;
            set;
        }

        /// <summary>
        /// TimeGetTime value in milliseconds taken at the previous animation tick.
        /// </summary>
        private uint LastFrameTime
        {
            get;
            set;
        }

        public event EventHandler Stopped;

        public event EventHandler Started;

        public event EventHandler Paused;

        public event EventHandler FrameChanged;

        public event EventHandler ObjectToCineChanged;

        public event EventHandler FrameRateUpdated;

        public bool ManuallyPaused
        {
            get
            {
                return _manualPause;
            }
        }

        public bool Loading
        {
            get { return _loading; }
        }

        /// <summary>
        /// LoadChanged fires, outside the lock, whenever _loading flips either way;
        /// SlowLoadNotification passes on the buffer's slow-load event.
        /// </summary>
        public delegate void LoadedDelegate();
        public event LoadedDelegate LoadChanged;
        public event LoadedDelegate SlowLoadNotification;

        #region Controller methods

        /// <summary>
        /// Does nothing when already playing; from Paused or Stopped it resumes at the current
        /// frame and restarts the buffer.
        /// </summary>
        public void Play()
        {
            if (CineState.Playing != CurrentState)
            {
                _animationsExecuted = 0;
                CurrentState = CineState.Playing;
                _manualPause = false;

                _variableBuffer.Start();

                if (null != Started)
                {
                    Started(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Does nothing when already stopped; otherwise it resets rate history, state, sweep
        /// direction, buffer and frame, in that order.
        /// </summary>
        public void Stop()
        {
            if (CineState.Stopped != CurrentState)
            {
                // Set the last known frame rate to
                // something.
                for (int i = 0; i < _mostRecentFrameRates.Length; i++)
                {
                    _mostRecentFrameRates[i] = _desiredFramesPerSecond;
                }

                // State is set before Direction so the Direction setter sees Stopped and itself
                // calls MoveToStart.
                CurrentState = CineState.Stopped;

                if (CinePlaybackSequencing.Sweeping == PlaybackMode)
                {
                    Direction = CineDirection.Forward;
                }

                // Buffer is reset first; MoveToStart's SetFrame then points the buffer queue at
                // the start frame.
                _variableBuffer.Reset();
                MoveToStart();

                if (null != Stopped)
                {
                    Stopped(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Only acts from Playing; the flag is kept for ManuallyPaused.
        /// </summary>
        public void Pause(bool manualPause)
        {
            if (CineState.Playing == CurrentState)
            {
                // Set the last known frame rate to
                // something.
                for (int i = 0; i < _mostRecentFrameRates.Length; i++)
                {
                    _mostRecentFrameRates[i] = _desiredFramesPerSecond;
                }

                CurrentState = CineState.Paused;
                _manualPause = manualPause;

                _variableBuffer.Stop();

                if (null != Paused)
                {
                    Paused(this, EventArgs.Empty);
                }
            }
        }

        public void NextFrame()
        {
            int activeFrameIndex = CurrentFrame;
            // Moves only if the whole step stays inside the sequence, with no wrapping in any
            // mode: 10 frames, current 8, step 3 gives 11, so the frame stays.
            if (activeFrameIndex + FrameStepInterval < _objToCine.NumFrames)
            {
                activeFrameIndex += (int)FrameStepInterval;
                SetFrame(activeFrameIndex);
            }
        }

        public void PreviousFrame()
        {
            int activeFrameIndex = CurrentFrame;
            // An int minus a uint is evaluated as long, so 1 - 2 gives -1 and the check fails
            // rather than wrapping to a large value.
            if (activeFrameIndex - FrameStepInterval >= 0)
            {
                activeFrameIndex -= (int)FrameStepInterval;
                SetFrame(activeFrameIndex);
            }
        }

        /// <summary>
        /// Ignored after dispose; otherwise it shows the frame and points the buffer queue at it,
        /// so playback continues from there.
        /// </summary>
        public void SetFrame(int frame)
        {
            lock (_cineLock)
            {
                if (_isDisposed)
                {
                    return;
                }
                else
                {
                    SetActiveFrame(frame);
                    _variableBuffer.SetQueueIndex(frame, true);
                }
            }
        }

        /// <summary>
        /// Stop and Looping start at 0 going forward and at the last frame going backward; Sweeping
        /// always starts at 0.
        /// </summary>
        public void MoveToStart()
        {
            if (null == _objToCine)
            {
                return;
            }

            switch (PlaybackMode)
            {
                case CinePlaybackSequencing.Stop:
                    if (Direction == CineDirection.Forward)
                    {
                        SetFrame(0);
                    }
                    else
                    {
                        SetFrame(_objToCine.NumFrames - 1);
                    }
                    break;
                case CinePlaybackSequencing.Looping:
                    if (Direction == CineDirection.Forward)
                    {
                        SetFrame(0);
                    }
                    else
                    {
                        SetFrame(_objToCine.NumFrames - 1);
                    }
                    break;

                case CinePlaybackSequencing.Sweeping:
                    SetFrame(0);
                    break;
            }
        }

        /// <summary>
        /// Mirror of MoveToStart: Stop and Looping end at the last frame going forward and at 0
        /// going backward; Sweeping always ends at the last frame.
        /// </summary>
        public void MoveToEnd()
        {
            if (null == _objToCine)
            {
                return;
            }

            switch (PlaybackMode)
            {
                case CinePlaybackSequencing.Stop:
                    if (Direction == CineDirection.Forward)
                    {
                        SetFrame(_objToCine.NumFrames - 1);
                    }
                    else
                    {
                        SetFrame(0);
                    }
                    break;

                case CinePlaybackSequencing.Looping:
                    if (Direction == CineDirection.Forward)
                    {
                        SetFrame(_objToCine.NumFrames - 1);
                    }
                    else
                    {
                        SetFrame(0);
                    }
                    break;
                case CinePlaybackSequencing.Sweeping:
                    SetFrame(_objToCine.NumFrames - 1);
                    break;
            }
        }

        /// <summary>
        /// When the cined object's frames change, playback stops and the buffer is cleared and
        /// reloaded.
        /// </summary>
        private void OnFramesChanged()
        {
            this.Stop();
            _variableBuffer.Reset();
            StartBufferLoad();
        }

        #endregion

        #region Cine Thread

        private void SetActiveFrame(int frame)
        {
            lock (_cineLock)
            {
                // With no object or no frames the request is ignored silently, but an index
                // outside 0..NumFrames-1 throws.
                if (_objToCine == null || _objToCine.NumFrames <= 0)
                {
                    return;
                }
                
                if (frame < 0 || frame >= _objToCine.NumFrames)
                {
                    throw new ArgumentOutOfRangeException(Strings.R_CineController0001);
                }

                // We can still rely on the current image being valid
                if (frame == CurrentFrame)
                {
                    return;
                }

                _objToCine.SetFrame(frame);

                if (null != FrameChanged)
                {
                    FrameChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Increment the current frame by the step size
        /// if cine'ing forward and by -step size if backward.
        /// </summary>
        private void MoveToNextFrame()
        {
            MoveActiveFrame((int)FrameStepInterval);
        }

        /// <summary>
        /// Computes the next index from the current frame and direction, then applies the mode's
        /// boundary rule before SetFrame.
        /// </summary>
        private void MoveActiveFrame(int interval)
        {
            if (null == _objToCine)
            {
                return;
            }

            int nextFrame = 0;
            var directionRequest = Direction;

            // When going backwards, flip the sign of the move request
            if (directionRequest == CineDirection.Backward)
            {
                interval = -interval;
            }

            // Grab the index
            nextFrame = CurrentFrame;

            // Move the frame index
            nextFrame += interval;

            switch (PlaybackMode)
            {
                // Wraps around: 10 frames, current 9, step 1 gives 10, which becomes 0; going
                // backward, -1 becomes 9.
                case CinePlaybackSequencing.Looping:
                    if (nextFrame >= _objToCine.NumFrames)
                    {
                        nextFrame = 0;
                    }
                    else if (nextFrame < 0)
                    {
                        nextFrame = _objToCine.NumFrames - 1;
                    }
                    break;

                // Clamps and reverses: 10 frames, current 9, forward step 1 gives 10, so frame 9
                // is shown and Direction becomes Backward.
                case CinePlaybackSequencing.Sweeping:
                    if (nextFrame >= _objToCine.NumFrames)
                    {
                        nextFrame = _objToCine.NumFrames - 1;
                        Direction = CineDirection.Backward;
                    }

                    if (nextFrame < 0)
                    {
                        nextFrame = 0;
                        Direction = CineDirection.Forward;
                    }
                    break;

                // Stepping past either end stops playback, and Stop moves to the start frame, so
                // SetFrame is skipped.
                case CinePlaybackSequencing.Stop:
                    if (nextFrame >= _objToCine.NumFrames || nextFrame < 0)
                    {
                        Stop();
                        return;
                    }
                    break;
            }

            SetFrame(nextFrame);
        }

        /// <summary>
        /// Dummy control since we need an invoker against which to invoke.
        /// We cannot use the PacsViewer main form since it's threaded and
        /// we don't want to block changing animations on UI events.
        /// </summary>
        private static void CreateInvokerControl()
        {
            // Since the Pacs.Viewer is frame applications and the main window
            // is likely multithreaded we must invoke the creation of this control
            // on its only thread.
            if (App.Instance.MainForm.InvokeRequired)
            {
                App.Instance.MainForm.Invoke(new MethodInvoker(CreateInvokerControl));
                return;
            }

            // CreateControl forces the window handle to exist so Invoke can be called on it.
            _invokerControl = new Control();
            _invokerControl.CreateControl();
        }

        private static void DestroyInvokerControl()
        {
            if (_invokerControl != null)
            {
                _invokerControl.Dispose();
                _invokerControl = null;
            }
        }


        /// <summary>
        /// Thread that runs to manage the animation
        /// for all viewports.
        /// </summary>
        private static void MainAnimationThread()
        {
            // Target tick length in milliseconds, about 30 ticks per second, matching
            // DEFAULT_FRAME_RATE.
            int lastTime = 33;
            bool didException = false;
            Stopwatch sw = new Stopwatch();

            // Runs until an InvalidOperationException without the disposed-object message, or
            // until _endthread is set.
            while (!didException && !_endthread)
            {
                sw.Reset();

                // No listeners.
                if (null != DoAnimation)
                {
                    sw.Start();

                    // Invoke the animation change
                    if (_invokerControl != null && !_invokerControl.IsDisposed && !_invokerControl.Disposing)
                    {
                        try
                        {
                            // Invoke blocks until every handler finishes on the UI thread, so the
                            // stopwatch covers handler time; DoAnimation is checked again there
                            // because the last controller may unsubscribe in between.
                            _invokerControl.Invoke(new MethodInvoker(() => { if (null != DoAnimation) { DoAnimation(null, new EventArgs()); } }));
                        }
                        catch (InvalidOperationException ex)
                        {
                            var message = ex.Message;
                            // A disposed invoker is expected during shutdown and is retried; any
                            // other InvalidOperationException is logged and ends the loop.
                            if (!message.Contains("disposed object"))
                            {
                                Logging.Default.Warning(string.Format("MainAnimationThread exiting due to {0}", message), ErrorSeverity.Unrecoverable);
                                didException = true;
                            }
                            // Continuing skips the sleep, so the next attempt follows at once.
                            continue;
                        }
                        catch (Exception ex)
                        {
                            var message = ex.Message;
                            // Other exceptions are swallowed and the tick is retried straight
                            // away.
                            continue;
                        }
                    }

                    sw.Stop();
                    // Sleeps the rest of the tick: handlers taking 8 ms give a 25 ms sleep, while
                    // handlers taking 40 ms get only a 2 ms pause.
                    if (sw.ElapsedMilliseconds < lastTime)
                    {
                        Thread.Sleep((int)(lastTime - sw.ElapsedMilliseconds));
                    }
                    else
                    {
                        Thread.Sleep(2);
                    }

                    if (_endthread)
                    {
                        return;
                    }
                }
                // Nothing to animate, time out until something shows up
                else
                {
                    if (_endthread)
                    {
                        return;
                    }

                    // Sleep lots
                    Thread.Sleep(100);
                }
            }
        }

        #endregion

        #region Frame Rate support

        private void OnDoAnimation(object sender, EventArgs e)
        {
            // Any controller still loading its buffer holds back ticks for every controller,
            // because _cines is static.
            if (CineState.Playing != CurrentState || _cines > 0)
            {
                return;
            }

            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            var startFrameTime = Win32API.TimeGetTime();

            var rate = CalculateFrameRate(startFrameTime, LastFrameTime);
            // An average of 30 ticks per second with an increment of 2.0 reports 60.
            CurrentFramesPerSecond = (uint)((float)rate * _variableBuffer.Increment);

            // After Play resets the counter to 0, the first raise comes on the 11th tick and then
            // on every 10th tick.
            if (_animationsExecuted >= 10)
            {
                if (FrameRateUpdated != null)
                {
                    FrameRateUpdated(this, EventArgs.Empty);
                }
                _animationsExecuted = 0;
            }
            _animationsExecuted++;
            LastFrameTime = startFrameTime;
            

            // A null loader means the buffer has nothing ready, so the frame stays as it is for
            // this tick.
            DicomViewLoader loader = _variableBuffer.Next();
            if (loader != null)
            {
                SetActiveFrame(loader.FrameNumber);

                // Stop after the last frame for ForwardOnly
                if (PlaybackMode == CinePlaybackSequencing.Stop && loader.FrameNumber == _objToCine.NumFrames - 1)
                {
                    Stop();
                }
            }

            sw.Stop();
            Logging.Default.Verbose($"Frame Time: {sw.ElapsedMilliseconds}");
        }

        /// <summary>
        /// Rate for one tick is 1000 divided by the elapsed milliseconds, with a minimum of 1 ms:
        /// 1000 - 967 = 33 ms gives 30.3, rounded to 30. Unsigned subtraction keeps the elapsed
        /// time correct across a TimeGetTime wraparound.
        /// </summary>
        private uint CalculateFrameRate(uint startFrameTime, uint lastFrameTime)
        {
            // to prevent divide-by-zero error, minimum value of 1 ms
            uint thisFramesMilliseconds = (uint)Math.Round(1000 / (float)Math.Max((startFrameTime - lastFrameTime), 1));

            // Writes into a ring of 30 slots, wrapping the index back to 0.
            _mostRecentFrameRates[_mostRecentFixedFrameRatesIndex++] = thisFramesMilliseconds;
            if (_mostRecentFixedFrameRatesIndex >= _maximumFrameRates)
            {
                _mostRecentFixedFrameRatesIndex = 0;
            }

            uint total = 0;
            Array.ForEach(_mostRecentFrameRates, delegate(uint fRate)
                                                            {
                                                                total += fRate;
                                                            });

            // Averages all 30 slots: 30 slots holding 30 give 30.
            return (uint)Math.Round(total / (float)_maximumFrameRates);
        }

        /// <summary>
        /// Clamps the target period of 1 ms into the device's range: wPeriodMin 1 gives 1 and
        /// wPeriodMin 2 gives 2; if the query fails, 5 ms is used.
        /// </summary>
        private void InitTimerResolution()
        {
            TIMECAPS tc = new TIMECAPS();

            int result = Win32API.TimeGetDevCaps(ref tc, (uint)Marshal.SizeOf(tc));

            // See if we got a valid result.
            if (result == 0)
            {
                // Determine what resolution to set - the largest allowable within _targetResolution.
                _timerResolution = (uint)Math.Min(Math.Max(tc.wPeriodMin, _targetResolution), tc.wPeriodMax);
                return;
            }

            // Refused to play nice.
            _timerResolution = _defaultResolution;
        }

        #endregion

        #region Buffer Support
        /// <summary>
        /// A full buffer ends the loading state, which lets animation resume once no controller is
        /// loading.
        /// </summary>
        private void OnBufferFilled()
        {
            BufferLoadStopped();
        }

        private void OnSlowBufferLoad()
        {
            BufferSlowLoad();
        }

        /// <summary>
        /// Starts the buffer on every call, but adds this controller to _cines and raises
        /// LoadChanged only on the false-to-true change.
        /// </summary>
        private void StartBufferLoad()
        {
            _variableBuffer.Start();

            bool raiseEvent = false;
            lock (_incrementLock)
            {
                if (Loading == false)
                {
                    _loading = true;
                    ++_cines;
                    raiseEvent = true;
                }
            }

            if (raiseEvent)
            {
                if (LoadChanged != null)
                    LoadChanged();
            }
        }

        /// <summary>
        /// Removes this controller from _cines only if it was loading, so repeated calls are
        /// harmless.
        /// </summary>
        private void BufferLoadStopped()
        {
            bool raiseEvent = false;
            lock (_incrementLock)
            {
                if (Loading == true)
                {
                    _loading = false;
                    --_cines;
                    raiseEvent = true;
                }
            }

            if (raiseEvent)
            {
                if (LoadChanged != null)
                    LoadChanged();
            }
        }

        /// <summary>
        /// Forwards the buffer's slow-load event to listeners.
        /// </summary>
        private void BufferSlowLoad()
        {
            if (SlowLoadNotification != null)
                SlowLoadNotification();
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing stops playback, detaches from the shared tick, ends loading, releases the
        /// buffer and timer period, and lets the last controller stop the thread.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed != true)
            {
                if (disposing)
                {
                    // If we are still running, cleanup.
                    if (CineState.Stopped != CurrentState)
                    {
                        this.Stop();
                    }

                    // Removes this instance from the static event so later ticks no longer call
                    // it.
                    DoAnimation -= OnDoAnimation;

                    // Must run before the buffer is disposed; leaving this controller counted in
                    // _cines would hold back animation for every other controller.
                    BufferLoadStopped();
                    _variableBuffer.Dispose();
                    // End the timer/resolution request
                    Win32API.TimeEndPeriod(_timerResolution);

                    // Last animation thread.  Kill it.
                    lock (_instanceCountSync)
                    {
                        // The last controller disposed ends the thread and the invoker control; a
                        // negative count is logged and reset to 0.
                        --_instanceCount;
                        if (_instanceCount < 0)
                        {
                            Logging.Default.Warning("CineController _instanceCount cannot be less than zero", ErrorSeverity.Recoverable);
                        }
                        if (_instanceCount <= 0)
                        {
                            _instanceCount = 0;
                            DestroyAnimationThread();
                        }
                    }
                }
            }
            // Set on both paths, so a second Dispose call does nothing.
            _isDisposed = true;
        }

        #endregion
    }
}
