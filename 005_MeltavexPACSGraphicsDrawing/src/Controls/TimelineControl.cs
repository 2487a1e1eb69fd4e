using System;
using System.Windows.Forms;
using System.Drawing;
using Meltavex.PACS.Graphics.Drawing.Properties;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
  /// <summary>
  /// Control to manipulate a timeline of when a user moves along a path
  /// </summary>
  public partial class TimelineControl : UserControl
  {
    /// <summary>
    /// Invoked when the forward or reverse playbutton is hit
    /// </summary>
    public event EventHandler HitStart;

    /// <summary>
    /// Invoked when the playback has finished. We are at the end of the path
    /// </summary>
    public event EventHandler HitEnd;

    /// <summary>
    /// Invoked when the view direction is changed
    /// </summary>
    public event EndoViewDirChangeEventHandler CamChanged;

    #region Public Members

    /// <summary>
    /// The current direction the viewing camera is facing
    /// </summary>
    public EndoscopicDirection Direction
    {
      get { return _direction; }
      set { _direction = value; }
    }

    /// <summary>
    /// If the path is playing forward (true) or reverse (false)
    /// </summary>
    public bool Forward
    {
      get { return _forward; }
      set
      {
        // Only a camera looking along the path follows the travel direction. Up, Down, Left and
        // Right are kept when playback turns around.
        if (value && _direction == EndoscopicDirection.Backward)
        {
          Direction = EndoscopicDirection.Forward;
        }
        else if (!value && _direction == EndoscopicDirection.Forward)
        {
          Direction = EndoscopicDirection.Backward;
        }
        _forward = value;
      }
    }

    /// <summary>
    /// Speed multiplier
    /// </summary>
    private float SpeedScalar
    {
      get
      {
        return _speedScalar;
      }
      set
      {
        _speedScalar = value;
        // The label shows cm/s: 1 mm/s with a scalar of 1.29 reads 0.129.
        speedValue_label.Text = (_mmPerSec * _speedScalar / MMTOCM).ToString();
      }
    }

    /// <summary>
    /// Check if the position of the timline has changed
    /// </summary>
    public bool PositionChanged
    {
      get
      {
        // Reading clears the flag, so only the first reader after a move sees true.
        bool result = _positionChanged;
        _positionChanged = false;
        return result;
      }
      set { _positionChanged = value; }
    }

    /// <summary>
    /// The millimeters per second that the path will move along
    /// </summary>
    public float MMPerSec
    {
      get { return _mmPerSec; }
      set
      {
        if (_mmPerSec != value)
        {
          // Clamped to the range (0, TotalFrames - 1]. With 5 frames, 7 becomes 4 and -2 becomes
          // 0.1. Setting the current value again skips the label update.
          if (value >= _totalFrames - 1)
          {
            _mmPerSec = (float)_totalFrames - 1;
          }
          else if (value <= 0)
          {
            _mmPerSec = .1f;
          }
          else
          {
            _mmPerSec = value;
          }

          // Invoke needs the window handle, so before the handle exists only the stored speed
          // changes.
          if (IsHandleCreated)
          {
            if (InvokeRequired)
            {
              Invoke(new MethodInvoker(() =>
              {
                speedValue_label.Text = (_mmPerSec * _speedScalar / MMTOCM).ToString();
              }));
            }
            else
            {
              speedValue_label.Text = (_mmPerSec * _speedScalar / MMTOCM).ToString();
            }
          }
        }
      }
    }

    /// <summary>
    /// Frames per second (frames that you see, not the number of frames that it takes to complete the traverse)
    /// </summary>
    public int Fps
    {
      get { return _fps; }
      set { _fps = value; }
    }

    /// <summary>
    /// The current frame
    /// </summary>
    public double CurrentFrame
    {
      get { return _currentFrame; }
      set
      {
        // Landing on either end raises HitStart or HitEnd, and their handlers set Forward.
        // Playback therefore turns around at each end instead of stopping.
        if (value <= 0)
        {
          _lastFrame = _currentFrame;
          _currentFrame = 0;
          HitStart(this, new EventArgs());
        }
        else if (value >= _totalFrames - 1)
        {
          _lastFrame = _currentFrame;
          _currentFrame = _totalFrames - 1;
          HitEnd(this, new EventArgs());
        }
        else
        {
          _lastFrame = _currentFrame;
          _currentFrame = value;
        }

        // if we are going over the maximum (beyond the end), make sure we stop updating and just display it at a frame we can show
        int trackBarVal = ((int)(_currentFrame * timeLineScrollMultiplier)) < timeline_trackBar.Maximum ? ((int)(_currentFrame * timeLineScrollMultiplier)) : timeline_trackBar.Maximum;

        // The frame is scaled by 100 to a track bar position: frame 2.37 becomes 237, capped at
        // Maximum.
        updateTimelineScroll(trackBarVal);
      }
    }

    /// <summary>
    /// The total amount of frames that we can display. This should be based on the size of the progress bar (as long as the update loop doesn't exceed 
    /// the timer)
    /// </summary>
    public double TotalFrames
    {
      get { return _totalFrames; }
      set
      {
        _totalFrames = value;
        // Invoke is called here with no handle check, so this setter needs the control's handle to
        // exist.
        Invoke(new MethodInvoker(() =>
        {
          // our scrolling resolution. Since we are changing double values to integers, we need to preserve fractions values for the resolution. 
          timeline_trackBar.Minimum = 0;
          // The frame count is truncated before scaling: 5.7 frames gives 4 * 100 = 400, while
          // CurrentFrame may still reach 4.7.
          timeline_trackBar.Maximum = ((int)(value - 1)) * timeLineScrollMultiplier;//- 1 for inclusive bounds, scale up for "continuous-feeling" scroll bar resolution
          timeline_trackBar.SmallChange = 1;
          // A Maximum of 400 gives 80. Small ranges fall back to 1.
          timeline_trackBar.LargeChange = timeline_trackBar.Maximum / 5 > 5 ? timeline_trackBar.Maximum / 5 : 1;
          timeline_trackBar.TickFrequency = timeline_trackBar.Maximum / 10;
          // Resetting to frame 0 raises HitStart, which sets Forward to true.
          CurrentFrame = 0;
        }));
      }
    }

    #endregion

    private const float MMTOCM = 10f;

    private bool _paused = true;
    private EndoscopicDirection _direction;
    private bool _forward = true;
    private double _currentFrame = 0;
    private int _fps = 20;

    // have some kind of resolution we work in, with bounds on it
    private int timeLineScrollMultiplier = 100;
    private int _topSpeedMultiplier = 10;
    private int _bottomSpeedMultiplier = -10;
    private float _mmPerSec = 1;
    private float _speedScalar = 1;
    private double _totalFrames = 5;
    private double _lastFrame = 1;
    private bool _positionChanged = false;

    private ViewDirectionSelector _viewDirectionSelector;

    /// <summary>
    /// Create a timeline. This must be created before the first load of the desired data so that the timer gets created before we try to draw
    /// </summary>
    public TimelineControl()
    {
      InitializeComponent();
      // With multipliers of 10 and -10 the speed bar runs from -100 to 100, replacing the
      // designer's Maximum of 80.
      speed_trackBar.Maximum = 10 * _topSpeedMultiplier;
      speed_trackBar.Minimum = 10 * _bottomSpeedMultiplier;
      speed_trackBar.Value = 0;

      _viewDirectionSelector = new ViewDirectionSelector();
      _viewDirectionSelector.Visible = false;
      _viewDirectionSelector.Anchor = Anchor;

      InitializeEvents();
    }

    /// <summary>
    /// Initialize the events on our controls
    /// </summary>
    private void  InitializeEvents()
    {
      //when the timeline hits the end (the end of the path), change the direction backward
      HitEnd += (sender, e) => { Forward = false; };

      //when the timeline hits the start (the start of the path), change direction forward
      HitStart += (sender, e) => { Forward = true; };

      //when the user sets a new camera direction, let others know through our CamChanged event and adjust the direction
      _viewDirectionSelector.CameraDirectionClicked += new EndoViewDirChangeEventHandler((direction) =>
      {
        // CamChanged is raised before Direction is updated, so handlers that read Direction still
        // see the old value.
        if (CamChanged != null)
        {
          CamChanged(direction);
        }
        Direction = direction;
      });
    }

    /// <summary>
    /// Called externally to make the timeline advance some per-unit amount. Called externally because otherwise our scrolling is tied to the GUI,
    /// which can become a problem like when we stop the thread and there is still this timer that's trying to call something. Bad.
    /// 
    /// Return the distance that we are actually going. This is useful because we could be infringging on the max frame.
    /// </summary>
    public double Advance()
    {
      if (!_paused)
      {
        _lastFrame = _currentFrame;
        _positionChanged = true;

        // The distance is added straight to the frame index, so each frame counts as one
        // millimetre. For example, 1 mm/s at 20 fps moves 0.05 frames per call.
        double distance = _mmPerSec * _speedScalar / _fps;
        if (Forward)
        {
          // Clamping to the exact end value lets the setter raise HitEnd and lets
          // playForward_button_Click compare for equality.
          CurrentFrame = _currentFrame + distance <= (_totalFrames - 1) ? _currentFrame + distance : (_totalFrames - 1);
        }
        else
        {
          CurrentFrame = _currentFrame - distance >= 0 ? _currentFrame - distance : 0;
        }

        // Negative when playing in reverse, and shorter than distance when clamped at an end.
        return _currentFrame - _lastFrame;
      }

      return 0;
    }

    /// <summary>
    /// Update the timeline control. This is used to shield the hanlding of a thread
    /// </summary>
    private void updateTimelineScroll(int curFrame)
    {
        // Invoke runs the update on the UI thread and blocks the caller until it is done.
        Invoke(new MethodInvoker(() =>
        {
          timeline_trackBar.Value = curFrame;
        }));
    }

    /// <summary>
    /// Handle the user scrolling the timeline by seting the correct parameters
    /// </summary>
    private void timeline_trackBar_Scroll(object sender, EventArgs e)
    {
      // Track bar position 237 maps back to frame 2.37. The setter itself does not raise the
      // change flag.
      CurrentFrame = (double)timeline_trackBar.Value / timeLineScrollMultiplier;
      _positionChanged = true;
    }

    /// <summary>
    /// Update the speed on teh view
    /// </summary>
    private void speed_trackBar_Scroll(object sender, EventArgs e)
    {
      // Bar positions -100..100 become -10..10 here.
      float value = speed_trackBar.Value / 10f;

      //quadratic curve to track the speed we are viewing. We could functionalize this, but that could be a real hassle. To do this, we need to make sure this disiption doesn't change, otherwise
      //we encourage ourselves to go to the wrong place. While it can provide a unique, dissimilar experience, it isn't good for reproducable results.
      //This could be changed in the future if need be
      if (value > 0)
      {
        // Position 10 gives 10² × 0.29 + 1 = 30 times speed, and position 1 gives 1.29.
        SpeedScalar = (float)((Math.Pow(value, 2) * .29) + 1);
      }
      else
      {
        // Position -10 gives 1 / (100 × 0.1 + 1) ≈ 0.09. Position 0 gives 1, so both curves meet
        // there.
        SpeedScalar = 1 / (float)((Math.Pow(Math.Abs(value), 2) * .1) + 1);
      }

    }

    /// <summary>
    /// Handle going backwards
    /// </summary>
    private void playReverse_button_Click(object sender, EventArgs e)
    {
      // At frame 0 the direction is left as it is, and the button only unpauses.
      if (_currentFrame != 0)
      {
        Forward = false;
      }
      _paused = false;
    }

    /// <summary>
    /// Handle pausing
    /// </summary>
    private void pause_button_Click(object sender, EventArgs e)
    {
      _paused = true;
    }

    /// <summary>
    /// Handle going forward
    /// </summary>
    private void playForward_button_Click(object sender, EventArgs e)
    {
      // The same applies at the last frame. The exact comparison holds because both clamps store
      // TotalFrames - 1 exactly.
      if (_currentFrame != _totalFrames - 1)
      {
        Forward = true;
      }
      _paused = false;
    }

    /// <summary>
    /// Handle some extra memory that is lingering around when it isn't being used
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Bring a pane in to change the camera prospective
    /// </summary>
    private void camera_button_Click(object sender, EventArgs e)
    {
      // The selector is hosted in Parent, so this needs a parent. The selector is added each time
      // it is shown and removed each time it is hidden.
      if (!_viewDirectionSelector.Visible)
      {
        _viewDirectionSelector.Visible = true;

        //place our directional control nicely away from our current camera view button. 
        Point p = this.Parent.PointToClient(PointToScreen(camera_button.Location));
        // The point is converted from this control's coordinates to Parent's, then raised by the
        // selector's height so it sits above the camera button.
        p.Y -= _viewDirectionSelector.Height;
        _viewDirectionSelector.Location = p;
        _viewDirectionSelector.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

        this.Parent.Controls.Add(_viewDirectionSelector);
        _viewDirectionSelector.BringToFront();
      }
      else
      {
        this.Parent.Controls.Remove(_viewDirectionSelector);
        _viewDirectionSelector.Visible = false;
      }
    }
  }
}
