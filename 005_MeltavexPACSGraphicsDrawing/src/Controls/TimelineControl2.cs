/*
 * Controls playback along a fractional frame position with a timeline slider, a signed speed
 * slider and a camera-direction popup. Advance moves the position by a speed-based amount when not
 * paused and returns the distance moved, which is positive forward and negative backward. The
 * CurrentFrame setter clamps the position to the frame range, raises HitStart or HitEnd at either
 * end and mirrors the position onto the timeline slider. InitializeEvents wires those end events
 * so reaching an end reverses Forward, which in turn keeps the camera Direction aligned. The speed
 * slider picks direction, pause and a speed scalar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public partial class TimelineControl2 : UserControl
    {
        #region Fields
        /// <summary>
        /// While true, Advance leaves the position unchanged and returns 0.
        /// </summary>
        private bool _paused = true;
        private bool _forward = true;
        private bool _positionChanged = false;
        private int _fps = 20;
        /// <summary>
        /// Timeline slider units per frame: frame 2.34 maps to slider value 234.
        /// </summary>
        private int timeLineScrollMultiplier = 100;
        /// <summary>
        /// The constructor scales these by 10 to give the speed slider a range of −100 to 100.
        /// </summary>
        private int _topSpeedMultiplier = 10;
        private int _bottomSpeedMultiplier = -10;


        private float _mmPerSec = 1.0f;
        private float _speedScalar = 1.0f;

        private double _totalFrames = 5;
        private double _lastFrame = 1;

        private EndoscopicDirection _direction;

        /// <summary>
        /// Fractional position, kept in 0 to _totalFrames − 1 by the CurrentFrame setter.
        /// </summary>
        private double _currentFrame;
        private ViewDirectionSelector _viewDirectionSelector;
        #endregion
        public event EventHandler HitStart;
        public event EventHandler HitEnd;
        public event EndoViewDirChangeEventHandler CamChanged;

        #region Properties
        public EndoscopicDirection Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
            }
        }
        
        public bool Forward
        {
            get
            {
                return _forward;
            }

            set
            {
                //keep the camera direction in step with the direction of travel
                if (value == true && Direction == EndoscopicDirection.Backward)
                {
                    this.Direction = EndoscopicDirection.Forward;
                }
                else if (value == false && Direction == EndoscopicDirection.Forward)
                {
                    this.Direction = EndoscopicDirection.Backward;
                }
                _forward = value;
            }
        }

        private float SpeedScalar
        {
            get
            {
                return _speedScalar;
            }
            set
            {
                _speedScalar = value;
                // The label always shows the effective speed, _mmPerSec × _speedScalar.
                this.speedValue_label.Text = (_mmPerSec * _speedScalar).ToString();
            }
        }

        public bool PositionChanged
        {
            get
            {
                // Reading clears the flag, so each change is reported to only one reader.
                bool pChanged = _positionChanged;
                _positionChanged = false;

                return pChanged;
            }
            set
            {
            	 _positionChanged = value;
            }
        }

        public float MMPerSec
        {
            get
            {
                return _mmPerSec;
            }
            set
            {
                if (_mmPerSec != value)
                {
                	 // Clamped to at most _totalFrames − 1 and at least 0.1; with 5 frames,
                	 // setting 7 stores 4 and setting −2 stores 0.1.
                	 if (value >= _totalFrames-1)
                     {
                         _mmPerSec = (float)_totalFrames-1;
                     }
                     else if (value <= 0)
                     {
                         _mmPerSec = 0.1f;
                     }
                     else
                     {
                         _mmPerSec = value;
                     }

                    // The label is updated only once the control has a window handle, and on the
                    // UI thread through Invoke when called from another thread.
                    if (this.IsHandleCreated)
                    {
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                speedValue_label.Text = (_mmPerSec * _speedScalar).ToString();
                            }));                            
                        }
                        else
                        {
                            speedValue_label.Text = (_mmPerSec * _speedScalar).ToString();
                        }
                    }
                }
            }
        }

        public int Fps
        {
            get
            {
                return _fps;
            }
            set
            {
            	 _fps = value;
            }
        }

        public double CurrentFrame 
        {
            get { return _currentFrame; }
            set
            {
                // Each branch records the previous frame in _lastFrame; reaching either end raises
                // HitStart or HitEnd, which reverses Forward through the handlers set in
                // InitializeEvents.
                if (value <= 0)
                {
                    _lastFrame = _currentFrame;
                    _currentFrame = 0;
                    this.HitStart(this, new EventArgs());
                }
                else if (value >= _totalFrames - 1)
                {
                    _lastFrame = _currentFrame;
                    _currentFrame =_totalFrames -1;
                    this.HitEnd(this, new EventArgs());
                }
                else
                {
                    _lastFrame = _currentFrame;
                    _currentFrame = value;
                }

                // Capped at the slider Maximum; e.g. frame 2.345 gives (int)234.5 = 234.
                int timeLineScrollValue = (int)(_currentFrame * timeLineScrollMultiplier) < timeline_trackBar.Maximum ? (int)(_currentFrame * timeLineScrollMultiplier) : timeline_trackBar.Maximum;                
                this.updateTimelineScroll(timeLineScrollValue);
            }
        }

        public double TotalFrames
        {
            get { return _totalFrames; }
            set
            {
                // Set the total number of frames, and set up UI controls accordingly

                _totalFrames = value;
                // Slider setup runs on the UI thread through Invoke.
                this.Invoke(new MethodInvoker(() =>
                {
                    this.timeline_trackBar.Minimum = 0;
                    // The frame count minus one is truncated before scaling: 5 frames give Maximum
                    // 400, and 5.7 frames also give 400.
                    this.timeline_trackBar.Maximum = (int)(value - 1) * this.timeLineScrollMultiplier;
                    this.timeline_trackBar.SmallChange = 1;
                    // With Maximum 400, LargeChange is 80 and TickFrequency is 40; for small
                    // ranges LargeChange falls back to 1.
                    this.timeline_trackBar.LargeChange = this.timeline_trackBar.Maximum / 5 > 5 ? this.timeline_trackBar.Maximum / 5 : 1;
                    this.timeline_trackBar.TickFrequency = this.timeline_trackBar.Maximum / 10;

                    // Resetting to frame 0 raises HitStart, so Forward becomes true after each new
                    // frame count.
                    this.CurrentFrame = 0.0;
                }));


            }
        }


        #endregion
        #region Constructor/Initialization
        public TimelineControl2()
        {
            InitializeComponent();

            speed_trackBar.Maximum = 10 * _topSpeedMultiplier;
            speed_trackBar.Minimum = 10 * _bottomSpeedMultiplier;
            // Starts at the centre of the slider, inside its dead zone, matching the initial
            // paused state.
            speed_trackBar.Value = 0;
            _viewDirectionSelector = new ViewDirectionSelector();
            _viewDirectionSelector.Visible = false;
            _viewDirectionSelector.Anchor = this.Anchor;
            InitializeEvents();
        }
       
        private void InitializeEvents()
        {
            // Reaching an end reverses travel, so playback bounces back instead of stopping.
            HitEnd += (sender, e) =>
                {
                    Forward = false;
                }; ;

             HitStart += (sender,e) =>
                 {
                     Forward = true;
                 };

             // A direction picked in the popup sets Direction and is passed on to CamChanged
             // subscribers.
             _viewDirectionSelector.CameraDirectionClicked += new EndoViewDirChangeEventHandler((direction) =>
             {
                 this.Direction = direction;
                 
                 
                 if (CamChanged != null)
                 {
                     CamChanged.Invoke(direction);
                 }
             });
        }
        #endregion
        #region Public Methods
        public double Advance()
        {
            if(!_paused)
            {
                _lastFrame = _currentFrame; // save the current frame so that the distance travelled can be returned


                _positionChanged = true; //sets a flag incase the right hand side needs to know the timline has been advanced (for the overlay renderer)

                // need to modify the speed scalar by this constant, 10.0f, in order to get our transformations right
                double changeAmount = (_mmPerSec * _speedScalar * 10) / _fps; //divide by the frames per second to make the motion smooth
                if (Forward)
                    CurrentFrame = (_currentFrame + changeAmount <= _totalFrames - 1) ? _currentFrame + changeAmount : _totalFrames - 1;
                else
                    CurrentFrame = (_currentFrame - changeAmount >= 0) ? _currentFrame - changeAmount : 0.0;

                return _currentFrame - _lastFrame; //travelling forward is a positive, back is a negative. Should be zero when at rest

            }
            return 0.0;
        }

        #endregion
        #region Event Listeners

        private void updateTimelineScroll(int curFrame)
        {
                // Runs on the UI thread, since this is reached from the CurrentFrame setter, which
                // Advance may call from other threads.
                this.Invoke(new MethodInvoker(() =>
                {
                    timeline_trackBar.Value = curFrame;
                }));
        }

        private void timeline_trackBar_Scroll(object sender, EventArgs e)
        {
            //set the current frame to the new position

            CurrentFrame = (double)this.timeline_trackBar.Value / (double)timeLineScrollMultiplier;
            _positionChanged = true;
        }

        private void speed_trackBar_Scroll(object sender, EventArgs e)
        {
            float sTickValue = speed_trackBar.Value;
            float bVal = speed_trackBar.Minimum;
            float tVal = speed_trackBar.Maximum;

            // Dead zone of ±5% around centre: with range −100 to 100, values from −5 to 5 pause
            // playback.
            if (sTickValue > tVal *.05)
            {
                //make sure we can even play forwards
                if (_currentFrame != _totalFrames - 1)
                {
                    Forward = true;

                }
                _paused = false;

                if (sTickValue >= tVal / 2)
                {
                    // Cubic above half range: slider 60 gives (60 / 50)³ = 1.728, and 100 gives 8.
                    SpeedScalar = (float)Math.Pow(((float)sTickValue / (tVal * .5)), 3);
                }
                else
                {
                    // Linear below half range: slider 30 gives 30 / 50 × 0.8 = 0.48.
                    SpeedScalar = ((float)sTickValue / (tVal * .5f)) * .8f;
                }
            }
            else if (sTickValue < bVal * .05)
            {
                //make sure we can even play backwards
                if (_currentFrame != 0)
                {
                    Forward = false;
                }
                _paused = false;

                float tValM = Math.Abs(bVal);
                float sValM = Math.Abs(sTickValue); //need speed value to be positive

                if (sValM >= tValM / 2)
                {
                    // Same curve on the magnitude for reverse: −75 gives (75 / 50)³ = 3.375.
                    SpeedScalar = (float)Math.Pow(sValM / (tValM * .5), 3);
                }
                else
                {
                    SpeedScalar = sValM / (tValM * .5f) * .8f;
                }
            }
            else
            {
                // A zero scalar also sets the displayed speed to 0.
                SpeedScalar = 0.00f;
                _paused = true;
            }
        }

        private void playReverse_button_Click(object sender, EventArgs e)
        {
            //make sure we can even play backwards
            if (_currentFrame != 0)
            {
                Forward = false;
            }
            _paused = false;
        }

        private void pause_button_Click(object sender, EventArgs e)
        {
            _paused = true;
        }

        private void playForward_button_Click(object sender, EventArgs e)
        {
            //make sure we can even play forwards
            if (_currentFrame != _totalFrames - 1)
            {
                Forward = true;

            }
            _paused = false;
        }

        private void camera_button_Click(object sender, EventArgs e)
        {
            if(!_viewDirectionSelector.Visible)
            {
                _viewDirectionSelector.Visible = true;
                // The button location is in this control's coordinates, so it is converted through
                // screen space into the parent's coordinates, then raised by the popup height so
                // the popup sits above the button.
                Point myPoint = Parent.PointToClient(PointToScreen(camera_button.Location));
                //lets move it so it sits on top of the camera button
                myPoint.Y -= _viewDirectionSelector.Height;
                _viewDirectionSelector.Location =myPoint;
                _viewDirectionSelector.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                this.Parent.Controls.Add(_viewDirectionSelector);
                _viewDirectionSelector.BringToFront();
            }
            else
            {
                // Hiding removes the popup from the parent, and it is added again on the next
                // show.
                this.Parent.Controls.Remove(_viewDirectionSelector);
                _viewDirectionSelector.Visible = false;
            }


        }
        #endregion
    }
}
