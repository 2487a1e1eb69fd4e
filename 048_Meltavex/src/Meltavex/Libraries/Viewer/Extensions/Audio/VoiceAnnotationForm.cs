using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Meltavex.Common.Multimedia;

namespace Meltavex.Libraries.Viewer.Extensions.Audio
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    public partial class VoiceAnnotationForm : BasicAudioForm
    {
        public event AudioMousePositionChangedHandler AudioMousePositionChanged;
        public event AudioMousePositionsSavedHandler AudioMousePositionsSaved;
        private Point _lastParentMouseMove = new Point(0, 0);
        private int _indexOfLastMousePositionUsed = -1;
        private List<AudioAndMousePosition> _positions = new List<AudioAndMousePosition>();
        private int _previousLength = 0;
        private Control _parentControl;
        private ConvertClientCoordsHandler _convertClientCoords;

        /// <summary>
        /// Must be private since this new constructor requires some argument not currently provided with
        /// the base class.  We could change this later
        /// </summary>
        private VoiceAnnotationForm()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Constructor for the cases when we have tracked the mouse movement previously and have the recorded
        /// positions
        /// </summary>
        /// <param name="parentControl">Normall, the control that the positions are based on, which is monitored
        /// for mouse movement so those movements can also be stored</param>
        /// <param name="positions">The collection of positions that we have stored for playback</param>
        
        public VoiceAnnotationForm(Control parentControl, AudioAndMousePosition[] positions)
            : this()
        {
            _parentControl = parentControl;
            _positions = new List<AudioAndMousePosition>(positions);
        }

        /// <summary>
        /// Constructor for the case when we have not already tracked mouse moment so we will monitor for
        /// movements
        /// </summary>
        /// <param name="parentControl">Normall, the control that the positions are based on, which is monitored
        /// for mouse movement so those movements can also be stored</param>
        public VoiceAnnotationForm(Control parentControl, ConvertClientCoordsHandler coordConversionDelegate)
            : this()
        {
            _parentControl = parentControl;
            _convertClientCoords = coordConversionDelegate;
            _parentControl.MouseMove += new MouseEventHandler(OnParentControlMouseMove);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void ShowForPlaying(string fileName)
        {
            this.textBoxMoves.Visible = this.labelMoves.Visible = false;
            
            base.ShowForPlaying(fileName);
        }

        public override void Record()
        {
            if (_readOnly) return;
           
            // The length is stored before recording so the change can be measured when recording
            // pauses or is saved.
            _previousLength = _audio.Length;
            FixMousePlaybackIndex();
            
            base.Record();
        }

        public override void Play()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // At the end of the audio, playback restarts from the beginning instead of doing
                // nothing.
                if (_audio.Position == _audio.Length)
                    _audio.Seek(0);
                FixMousePlaybackIndex();
                base.Play();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        public override void Pause()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // The mode is read before pausing, since pausing changes it and the shift is
                // needed only after recording.
                AudioModes prevMode = _audio.Mode;
                base.Pause();
                if (prevMode == AudioModes.Recording)
                    FixSubsequentMousePositions();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        public override void Save()
        {
            bool errored = false;
            bool canceled = false;
            if (_readOnly)
                return;

            AudioFormFinishingEventArgs finEvent;
            finEvent = new AudioFormFinishingEventArgs(FinishActionTypes.Save);
            OnAudioFormFinishing(finEvent);
            if (finEvent.Cancel)
                return;
            try
            {
                this.Cursor = Cursors.WaitCursor;
                _audio.Pause();
                AudioSavingEventArgs audEvent = new AudioSavingEventArgs("audio");
                OnAudioSaving(audEvent);
                if (audEvent.Cancel)
                {
                    errored = true;
                    return;
                }
                try
                {
                    // The mode is taken before saving so the shift still happens when a recording
                    // is saved without a pause.
                    AudioModes priorMode = _audio.Mode;
                    _audio.Save(_fileName);
                    if (priorMode == AudioModes.Recording)
                        FixSubsequentMousePositions();
                }
                catch (Exception ex)
                {
                    canceled = true;
                    MessageBox.Show(string.Format(Resources.Strings.VoiceAnnotationForm0002, ExceptionMessages(ex)));
                }
                finally
                {
                    AudioSavedEventArgs e = new AudioSavedEventArgs("audio", _fileName);
                    e.Canceled = canceled;
                    OnAudioSaved(e);
                    // Positions are only passed on when the audio save succeeded, so saved points
                    // match a saved file.
                    if (canceled)
                        errored = true;
                    else if (AudioMousePositionsSaved != null)
                        AudioMousePositionsSaved(_fileName, _positions == null ? null : _positions.ToArray());
                }
                // CleanUp runs only after a successful save; a cancelled or failed save leaves the
                // dialog state as is.
                if (!errored)
                    CleanUp();
            }
            catch (Exception ex)
            {
                errored = true;
                MessageBox.Show(string.Format(Resources.Strings.VoiceAnnotationForm0002, ExceptionMessages(ex)));
            }
            finally
            {
                AudioFormFinishedEventArgs er = new AudioFormFinishedEventArgs(FinishActionTypes.Save);
                er.Canceled = errored;
                OnAudioFormFinished(er);
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Unhooking the handler stops the parent control from keeping this form alive and feeding
        /// it moves.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_parentControl != null)
                _parentControl.MouseMove -= new MouseEventHandler(OnParentControlMouseMove);
        }

        protected override void OnAudioModeUpdated(AudioModes mode)
        {
            AudioModes am = _audio.Mode;
            int audioPosition = _audio.Position;
            int length = _audio.Length;

            //As we are playing through the audio controll, smoothly update the recorded
            //mouse position
            if (mode == AudioModes.Playing && _positions != null && AudioMousePositionChanged != null)
            {
                // Positions are kept sorted by audioPosition, so this sends every point reached
                // since the last tick, in order, and stops at the first one still ahead.
                while (_indexOfLastMousePositionUsed < _positions.Count - 1)
                {
                    AudioAndMousePosition thePosition = _positions[_indexOfLastMousePositionUsed + 1];
                    if (thePosition.audioPosition <= audioPosition)
                    {
                        _indexOfLastMousePositionUsed++;
                        AudioMousePositionChanged(thePosition.mousePosition);
                    }
                    else
                        break;
                }
            }

            base.OnAudioModeUpdated(mode);
        }

       #region Util

        /// <summary>
        /// Given the current audio position, scan through our set of recorded positions
        /// (sorted by audioPosition) and find the last point that occurred immediately before
        /// the current audio position.
        /// </summary>
        private void FixMousePlaybackIndex()
        {
            // With no positions the index stays -1, so playback and recording start from the
            // list's beginning.
            _indexOfLastMousePositionUsed = -1;
            int audioPosition = _audio.Position;
            if (_positions != null)
            {
                // If every stored position lies before the current audio position, the index
                // points at the last one.
                _indexOfLastMousePositionUsed = _positions.Count - 1;
                for (int i = 0; i < _positions.Count; i++)
                {
                    // Example: positions at 100, 200, 300 and audio at 200 give index 0, so the
                    // point at 200 is replayed next.
                    if (_positions[i].audioPosition >= audioPosition)
                    {
                        _indexOfLastMousePositionUsed = i - 1;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// When the to be saved-audio may remove sound segments and add sound segments (since we
        /// do not insert logic), we have to adjust the mouse position starts that are after
        /// some change the user has made.  For example, suppose we had ten recorded mouse positions
        /// and the user recorded additional sound for the 4th segment?  When we save this, we'd have 3/5 mouse pos
        /// for that first segment and 2/5 (now out of sync) since the 5th mouse position would be saved
        /// right after the 3rd position which belongs to the 1st segment.
        /// </summary>
        private void FixSubsequentMousePositions()
        {
            if (_positions != null)
            {
                // Example: length 5000 before recording and 6500 after gives change 1500, so every
                // later point moves 1500 along the audio.
                int change = _audio.Length - _previousLength;
                // Only points after the last one used are shifted; those before the recording
                // point keep their times.
                for (int i = _indexOfLastMousePositionUsed + 1; i < _positions.Count; i++)
                    _positions[i].audioPosition += change;
            }
        }

        #endregion

        #region OnMove

        private void OnParentControlMouseMove(object sender, MouseEventArgs e)
        {
            if (_audio == null || _audio.Mode != AudioModes.Recording)
                return;
            Point currentMove = new Point(e.X, e.Y);
            // Repeated events at the same pixel are dropped so the list holds only real movements.
            if (_lastParentMouseMove == currentMove)
                return;
            _lastParentMouseMove = currentMove;

            AudioAndMousePosition pos = new AudioAndMousePosition();
            pos.audioPosition = _audio.GetElapsedTime();
            
            if (_convertClientCoords != null)
                pos.mousePosition = _convertClientCoords(currentMove);
            else
                pos.mousePosition = new PointF((float)currentMove.X, (float)currentMove.Y);
            // Index at the end means the pointer is appended; otherwise recording resumed
            // mid-track and the new point is inserted after the last one played, keeping the list
            // ordered by audio position.
            if (_indexOfLastMousePositionUsed == _positions.Count - 1)
            {
                _indexOfLastMousePositionUsed++;
                _positions.Add(pos);
            }
            else
            {
                _indexOfLastMousePositionUsed++;
                _positions.Insert(_indexOfLastMousePositionUsed, pos);
            }
            textBoxMoves.Text = _positions.Count.ToString();
            // Turning the timer off and on restarts its countdown on each move.
            timerTimeout.Enabled = false;
            timerTimeout.Enabled = true;
        }


        #endregion
    }
}
