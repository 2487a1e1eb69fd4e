/*
 * Hosts a dictation window that drives an AudioController to record or play one audio file, and
 * keeps its buttons, status label, time boxes and track bar in step with that controller.
 * ShowForRecording or ShowForPlaying must run first, because they create the controller and set
 * the file name that every other action uses. Recording mode also clears the read-only flag that
 * Record and Save check. A 50 ms position timer polls the controller's mode, position and length
 * and pushes them into the controls. Button clicks, the track bar and Ctrl+Alt+Shift hot keys call
 * the play, pause, record, seek and save actions, and Save and Cancel raise the finishing and
 * finished events around hiding the form and running CleanUp.
 */
namespace Meltavex.Common.Multimedia
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using Meltavex.Common.Configuration;

    /// <summary>
    /// This form controls the audio.
    /// </summary>
    public class BasicAudioForm : AudioForm
    {
        #region Instance variables

        /// <summary>
        /// Controller for the current file. It is null until ShowForRecording or ShowForPlaying
        /// runs and again after a successful CleanUp, which is why both timer handlers test it for
        /// null first.
        /// </summary>
        protected AudioController _audio;

        #region User Interface Controls

        protected TextBox textBoxLength;
        protected TextBox textBoxPosition;
        protected Label labelStatusBlink;
        protected Label labelStatus;
        protected Label labelLength;
        protected Label labelPosition;
        protected Button buttonPlay;
        protected Button buttonRecord;
        protected Button buttonPause;
        /// <summary>
        /// Works on a 0..1000 scale set in InitializeComponent. The position timer writes it from
        /// the controller's position, and TrackBarScroll converts it back into a seek.
        /// </summary>
        protected TrackBar trackBar;

        /// <summary>
        /// A timer that blinks the status label while recording
        /// </summary>
        protected System.Windows.Forms.Timer timerBlink;

        /// <summary>
        /// A timer that saves the dictation after a timeout
        /// </summary>
        protected System.Windows.Forms.Timer timerTimeout;

        /// <summary>
        /// A timer that refreshes the position display
        /// </summary>
        protected System.Windows.Forms.Timer timerPosition;

        /// <summary>
        /// Name of the audio file.
        /// </summary>
        protected string _fileName;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        /// <summary>
        /// Used to indicate whether form is in read-only (i.e. Playback) mode.
        /// </summary>
        protected bool _readOnly = true;

        /// <summary>
        /// The position timer sets this while it writes trackBar.Value, and TrackBarScroll returns
        /// without seeking while it is true.
        /// </summary>
        protected bool _ignoreTrackbarChange = false;

        /// <summary>
        /// Record sets this before starting the controller. Once it is true, Cancel asks the user
        /// to confirm before discarding anything.
        /// </summary>
        private bool _recordingExists = false;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public BasicAudioForm()
        {
            // Required for Windows Form Designer support

            this.InitializeComponent();

            // Polling starts at once, before any controller exists, because the tick handler
            // returns early while _audio is null. The blink and timeout timers are not enabled
            // here.
            this.timerPosition.Enabled = true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container owns the three timers created with it in InitializeComponent, so
            // disposing it also disposes them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Windows generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasicAudioForm));
            this.textBoxLength = new System.Windows.Forms.TextBox();
            this.textBoxPosition = new System.Windows.Forms.TextBox();
            this.labelStatusBlink = new System.Windows.Forms.Label();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelLength = new System.Windows.Forms.Label();
            this.labelPosition = new System.Windows.Forms.Label();
            this.buttonPlay = new System.Windows.Forms.Button();
            this.buttonRecord = new System.Windows.Forms.Button();
            this.buttonPause = new System.Windows.Forms.Button();
            this.trackBar = new System.Windows.Forms.TrackBar();
            this.timerBlink = new System.Windows.Forms.Timer(this.components);
            this.timerTimeout = new System.Windows.Forms.Timer(this.components);
            this.timerPosition = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            resources.ApplyResources(this.buttonSave, "buttonSave");
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            // 
            // labelContext
            // 
            resources.ApplyResources(this.labelContext, "labelContext");
            // 
            // textBoxLength
            // 
            this.textBoxLength.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxLength, "textBoxLength");
            this.textBoxLength.Name = "textBoxLength";
            this.textBoxLength.ReadOnly = true;
            this.textBoxLength.TabStop = false;
            // 
            // textBoxPosition
            // 
            this.textBoxPosition.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxPosition, "textBoxPosition");
            this.textBoxPosition.Name = "textBoxPosition";
            this.textBoxPosition.ReadOnly = true;
            this.textBoxPosition.TabStop = false;
            // 
            // labelStatusBlink
            // 
            resources.ApplyResources(this.labelStatusBlink, "labelStatusBlink");
            this.labelStatusBlink.Name = "labelStatusBlink";
            // 
            // labelStatus
            // 
            this.labelStatus.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelStatus, "labelStatus");
            this.labelStatus.Name = "labelStatus";
            // 
            // labelLength
            // 
            this.labelLength.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelLength, "labelLength");
            this.labelLength.Name = "labelLength";
            // 
            // labelPosition
            // 
            this.labelPosition.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelPosition, "labelPosition");
            this.labelPosition.Name = "labelPosition";
            // 
            // buttonPlay
            // 
            resources.ApplyResources(this.buttonPlay, "buttonPlay");
            this.buttonPlay.Name = "buttonPlay";
            this.buttonPlay.Click += new System.EventHandler(this.ButtonPlayClick);
            // 
            // buttonRecord
            // 
            resources.ApplyResources(this.buttonRecord, "buttonRecord");
            this.buttonRecord.Name = "buttonRecord";
            this.buttonRecord.Click += new System.EventHandler(this.ButtonRecordClick);
            // 
            // buttonPause
            // 
            resources.ApplyResources(this.buttonPause, "buttonPause");
            this.buttonPause.Name = "buttonPause";
            this.buttonPause.Click += new System.EventHandler(this.ButtonPauseClick);
            // 
            // trackBar
            // 
            this.trackBar.LargeChange = 50;
            resources.ApplyResources(this.trackBar, "trackBar");
            this.trackBar.Maximum = 1000;
            this.trackBar.Name = "trackBar";
            this.trackBar.TabStop = false;
            this.trackBar.TickFrequency = 50;
            this.trackBar.Scroll += new System.EventHandler(this.TrackBarScroll);
            // 
            // timerBlink
            // 
            this.timerBlink.Interval = 250;
            this.timerBlink.Tick += new System.EventHandler(this.TimerBlinkTick);
            // 
            // timerTimeout
            // 
            this.timerTimeout.Interval = 120000;
            this.timerTimeout.Tick += new System.EventHandler(this.timerTimeout_Tick);
            // 
            // timerPosition
            // 
            this.timerPosition.Interval = 50;
            this.timerPosition.Tick += new System.EventHandler(this.timerPosition_Tick);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.textBoxLength);
            this.Controls.Add(this.textBoxPosition);
            this.Controls.Add(this.labelStatusBlink);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelLength);
            this.Controls.Add(this.labelPosition);
            this.Controls.Add(this.buttonPlay);
            this.Controls.Add(this.buttonRecord);
            this.Controls.Add(this.buttonPause);
            this.Controls.Add(this.trackBar);
            this.Name = "BasicAudioForm";
            this.TopMost = true;
            this.Closed += new System.EventHandler(this.BasicAudioForm_Closed);
            this.Load += new System.EventHandler(this.BasicAudioForm_Load);
            this.Controls.SetChildIndex(this.labelContext, 0);
            this.Controls.SetChildIndex(this.trackBar, 0);
            this.Controls.SetChildIndex(this.buttonSave, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.buttonPause, 0);
            this.Controls.SetChildIndex(this.buttonRecord, 0);
            this.Controls.SetChildIndex(this.buttonPlay, 0);
            this.Controls.SetChildIndex(this.labelPosition, 0);
            this.Controls.SetChildIndex(this.labelLength, 0);
            this.Controls.SetChildIndex(this.labelStatus, 0);
            this.Controls.SetChildIndex(this.labelStatusBlink, 0);
            this.Controls.SetChildIndex(this.textBoxPosition, 0);
            this.Controls.SetChildIndex(this.textBoxLength, 0);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Whether form supports compression.
        /// </summary>
        public bool SupportsCompression
        {
            // Reports true while no controller exists, so callers see compression as supported
            // before either Show method has run.
            get
            {
                return ((_audio == null) || _audio.SupportsCompression);
            }

            set
            {
                // The value is stored on the controller, so setting it before a controller exists
                // throws.
                if (_audio == null)
                {
                    throw new ApplicationException(Strings.R_BasicAudioForm0010);
                }

                _audio.SupportsCompression = value;
            }
        }

        /// <summary>
        /// Displays the form in recording mode.
        /// </summary>
        public override void ShowForRecording()
        {
            Trace.WriteLine(string.Format("<Dictation> Showing Form for Recording: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));

            // A call from another thread re-runs this method on the UI thread through Invoke and
            // then returns. In that case the start trace above is written twice.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.ShowForRecording));
                return;
            }

            // Clears read-only mode, so Record and Save stop throwing their
            // InvalidOperationException.
            _readOnly = false;

            // create a controller for the audio
            _audio = new AudioController();
            // The form's compression settings reach the controller before any recording starts.
            _audio.CompressionParams = this.CompressionParams;

            // name the file
            _fileName = String.Format("a{0}", DateTime.Now.Millisecond % 1000);

            // Makes sure the Dictations folder under the local user folder exists before the short
            // name built above is joined to it. For example, millisecond 437 gives the name
            // 'a437'.
            if (!Directory.Exists(Path.Combine(Settings.LocalUserFolder, "Dictations")))
            {
                Directory.CreateDirectory(Path.Combine(Settings.LocalUserFolder, "Dictations"));
            }

            _fileName = Path.Combine(Path.Combine(Settings.LocalUserFolder, "Dictations"), _fileName);

            // display the form
            base.ShowForRecording();

            Trace.WriteLine(string.Format("<Dictation> Finished Showing Form for Recording: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
        }

        /// <summary>
        /// Displays the form in playback mode.
        /// </summary>
        public override void ShowForPlaying(string fileName)
        {
            Trace.WriteLine(string.Format("<Dictation> Showing Form for Playing: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));

            if (this.InvokeRequired)
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(
                    delegate() { this.ShowForPlaying(fileName); }));
                return;
            }
            // The controller opens the given file directly. _readOnly keeps its initial true
            // value, so Record and Save refuse to run in this mode.
            _audio = new AudioController(fileName);
            _fileName = fileName;

            // Hides the two actions that playback mode cannot perform.
            buttonSave.Visible = false;
            buttonRecord.Visible = false;

            base.ShowForPlaying(fileName);
        }

        protected override void labelErrorMessageClicked(object sender, EventArgs e)
        {
            OnErrorMessageClicked();
        }

        /// <summary>
        /// Marshals itself onto the UI thread, then looks only at keys pressed with Ctrl, Alt and
        /// Shift together. Return, R, P, W and F are marked handled and passed on to
        /// ProcessCommandInternal; any other key, or any key while the form is hidden, stays
        /// unhandled.
        /// </summary>
        public override void ProcessCommand(System.Windows.Forms.KeyEventArgs args)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ProcessCommandHandler(ProcessCommand), new object[] { args });

                return;
            }

            // Starts unhandled; only a matched hot key below sets it true.
            args.Handled = false;

            // handle the hot keystrokes
            if (!this.Visible)
            {
                return;
            }

            // All three modifiers must be held at once. Their bits are then removed from KeyData,
            // so Ctrl+Alt+Shift+P becomes Keys.P.
            if (Control.ModifierKeys == (Keys.Alt | Keys.Shift | Keys.Control))
            {
                Keys keyCommand = args.KeyData & ~(Keys.Shift | Keys.Control | Keys.Alt);
                switch (keyCommand)
                {
                    case Keys.Return:
                    case Keys.R:
                    case Keys.P:
                    case Keys.W:
                    case Keys.F:
                        args.Handled = true;
                        // BeginInvoke on the delegate runs ProcessCommandInternal on a thread-pool
                        // thread, so this handler returns at once.
                        new KeyCommandHandler(this.ProcessCommandInternal).BeginInvoke(keyCommand, null, null);
                        break;
                }
            }
        }

        private delegate void KeyCommandHandler(Keys keyCommand);

        /// <summary>
        /// Maps each hot key to an action, but only if IsAcceptableMessageTimeDifference accepts
        /// that key's tag. Return uses the tag 'S'. P toggles: it pauses while playing or recording
        /// and plays in any other mode.
        /// </summary>
        private void ProcessCommandInternal(Keys keyCommand)
        {
            // This runs on a pool thread when it comes from ProcessCommand, so it re-enters itself
            // on the UI thread before touching controls or the controller.
            if (this.InvokeRequired)
            {
                this.Invoke(new KeyCommandHandler(this.ProcessCommandInternal), new object[] { keyCommand });

                return;
            }

            switch (keyCommand)
            {
                case Keys.R:
                    if (!IsAcceptableMessageTimeDifference("R")) { break; }
                    
                    Trace.WriteLine("BasicAudioForm: Calling Record");
                    this.Record();
                    break;
                case Keys.P:
                    if (!IsAcceptableMessageTimeDifference("P")) { break; }

                    if (_audio.Mode == AudioModes.Playing || _audio.Mode == AudioModes.Recording)
                    {
                        Trace.WriteLine("BasicAudioForm: Calling Pause");
                        this.Pause();
                    }
                    else
                    {
                        Trace.WriteLine("BasicAudioForm: Calling Play");
                        this.Play();
                    }
                    break;
                case Keys.W:
                    if (!IsAcceptableMessageTimeDifference("W")) { break; }

                    Trace.WriteLine("BasicAudioForm: Calling Rewind");
                    this.Rewind();
                    break;
                case Keys.F:
                    if (!IsAcceptableMessageTimeDifference("F")) { break; }

                    Trace.WriteLine("BasicAudioForm: Calling FastForward");
                    this.FastForward();
                    break;
                case Keys.Return:
                    if (!IsAcceptableMessageTimeDifference("S")) { break; }

                    Trace.WriteLine("BasicAudioForm: Calling Save");
                    this.Save();
                    break;
            }
        }

        private void BasicAudioForm_Load(object sender, EventArgs e)
        {
            this.TopMost = true;
        }

        private void ButtonPlayClick(object sender, EventArgs e)
        {
            Play();
        }

        private void ButtonPauseClick(object sender, EventArgs e)
        {
            Pause();
        }

        private void ButtonRecordClick(object sender, EventArgs e)
        {
            Record();
        }

        private void BasicAudioForm_Closed(object sender, EventArgs e)
        {
        }

        public bool RecordingExists
        {
            get { return this._recordingExists; }
            set { this._recordingExists = value; }
        }

        /// <summary>
        /// Reports every failure in a message box instead of letting it propagate, including the
        /// read-only exception thrown inside the try.
        /// </summary>
        public override void Record()
        {
            try
            {
                if (_readOnly)
                {
                    throw new InvalidOperationException(Strings.BasicAudioForm0001);
                }
                this.Cursor = Cursors.WaitCursor;

                UpdateErrorMessage();

                // The flag is set before the controller call, so even a failed start makes Cancel
                // ask for confirmation.
                this.RecordingExists = true;
                _audio.Record();
                // Starts the 250 ms blink of the status label.
                this.timerBlink.Enabled = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format(Strings.R_BasicAudioForm0004, ExceptionMessages(e)));
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Refreshes the error label after the base update, then calls Update so the form repaints
        /// at once.
        /// </summary>
        public override void UpdateForm()
        {
            base.UpdateForm();

            this.UpdateErrorMessage();

            this.Update();
        }

        /// <summary>
        /// Shows ErrorMessage while ProblemExists is set. An empty message clears ProblemExists and
        /// hides the label, so the flag is reset when there is nothing to show.
        /// </summary>
        private void UpdateErrorMessage()
        {
            if (ProblemExists)
            {
                labelErrorMessage.Text = ErrorMessage;
                if (!string.IsNullOrEmpty(labelErrorMessage.Text))
                {
                    labelErrorMessage.Visible = true;
                }
                else
                {
                    ProblemExists = false;
                    labelErrorMessage.Visible = false;
                }
            }
            else
            {
                labelErrorMessage.Visible = false;
            }
        }
        public override void Play()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // At the end of the file, Play restarts from the beginning instead. For example,
                // position 5000 of length 5000 seeks to 0 before playing.
                if (_audio.Position == _audio.Length)
                {
                    _audio.Seek(0);
                }
                _audio.Play();
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format(Strings.R_BasicAudioForm0005, ExceptionMessages(e)));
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

                _audio.Pause();
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format(Strings.R_BasicAudioForm0006, ExceptionMessages(e)));
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Jumps forward a tenth of the length, capped at the end. With length 60000 and position
        /// 55000, min(61000, 60000) gives 60000. Because of integer division, a length under 10
        /// moves by 0.
        /// </summary>
        public override void FastForward()
        {
            try
            {
                int length = _audio.Length;
                _audio.Seek(Math.Min(_audio.Position + length / 10, length));
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format(Strings.R_BasicAudioForm0007, ExceptionMessages(e)));
            }
        }

        /// <summary>
        /// Jumps back a tenth of the length, floored at 0. With length 60000 and position 4000,
        /// max(-2000, 0) gives 0.
        /// </summary>
        public override void Rewind()
        {
            try
            {
                int length = _audio.Length;
                _audio.Seek(Math.Max(_audio.Position - length / 10, 0));
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format(Strings.R_BasicAudioForm0008, ExceptionMessages(e)));
            }
        }

        /// <summary>
        /// Runs the finish sequence. OnAudioFormFinishing can veto first; then the controller is
        /// paused and OnAudioSaving can veto. The file is written, and OnAudioSaved follows every
        /// write attempt. OnAudioFormFinished is raised in the outer finally, with Canceled true
        /// whenever the form stays open.
        /// </summary>
        public override void Save()
        {
            bool errorSaving = false;
            bool cancelSaving = false;

            // Unlike in Record, this throw is outside any catch and reaches the caller, including
            // the timeout and Return hot key paths.
            if (_readOnly)
            {
                throw new InvalidOperationException(Strings.BasicAudioForm0002);
            }

            AudioFormFinishingEventArgs finishingArgs = new AudioFormFinishingEventArgs(FinishActionTypes.Save);
            Trace.WriteLine(string.Format("<Dictation> Raising OnAudioFormFinishing event: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            OnAudioFormFinishing(finishingArgs);
            Trace.WriteLine(string.Format("<Dictation> OnAudioFormFinishing event raised: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            // A veto here returns before the try, so no OnAudioFormFinished event is raised for
            // it.
            if (finishingArgs.Cancel)
            {
                return;
            }

            try
            {
                this.Cursor = Cursors.WaitCursor;

                _audio.Pause();

                AudioSavingEventArgs args = new AudioSavingEventArgs("audio");
                Trace.WriteLine(string.Format("<Dictation> Raising OnAudioSaving event: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                OnAudioSaving(args);
                Trace.WriteLine(string.Format("<Dictation> OnAudioSaving event raised: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));

                // This return skips the write and the OnAudioSaved event. It still runs the outer
                // finally, which reports OnAudioFormFinished with Canceled true.
                if (args.Cancel)
                {
                    cancelSaving = true;
                    return;
                }

                try
                {
                    _audio.Save(_fileName);
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(string.Format("<Dictation> Error saving dictation. Details: {0}", exc.ToString()));
                    errorSaving = true;
                    MessageBox.Show(string.Format(
                        Strings.R_BasicAudioForm0003, ExceptionMessages(exc)));
                }
                finally 
                {
                    // OnAudioSaved is raised whether the write succeeded or failed; Canceled tells
                    // handlers which happened.
                    AudioSavedEventArgs savedArgs = new AudioSavedEventArgs(args, this._fileName);
                    savedArgs.Canceled = errorSaving;
                    Trace.WriteLine(string.Format("<Dictation> Raising OnAudioSaved event: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                    OnAudioSaved(savedArgs);
                    Trace.WriteLine(string.Format("<Dictation> OnAudioSaved event raised: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                    if (errorSaving)
                    {
                        cancelSaving = true;
                    }
                }

                // Only a save that was neither canceled nor failed hides the form and runs
                // CleanUp. In recording mode, CleanUp deletes _fileName and its .org copy, so
                // handlers that need the saved file must use it before this point.
                if (!cancelSaving)
                {
                    this.Hide();
                    CleanUp();
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including one thrown by an event handler or by Hide, leaves
                // the form marked canceled for the finished event.
                cancelSaving = true;
                MessageBox.Show(string.Format("There was a problem closing dictation. Details: {0}", ExceptionMessages(ex)));
            }
            finally
            {
                AudioFormFinishedEventArgs finishedArgs = new AudioFormFinishedEventArgs(FinishActionTypes.Save);
                finishedArgs.Canceled = cancelSaving;
                Trace.WriteLine(string.Format("<Dictation> Raising OnAudioFormFinished event: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                OnAudioFormFinished(finishedArgs);
                Trace.WriteLine(string.Format("<Dictation> OnAudioFormFinished event raised: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));

                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Asks for confirmation only after Record has been called. A No answer returns before
        /// base.Cancel runs and before any event is raised. A veto from OnAudioFormFinishing comes
        /// after base.Cancel has already run.
        /// </summary>
        public override void Cancel()
        {
            if (this.RecordingExists)
            {
                if (MessageBox.Show(Strings.AudioFormCancelDictationAreYouSure, Strings.AudioFormCancelDictationCaption, MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }
            }

            base.Cancel();

            bool cancelChanges = false;

            AudioFormFinishingEventArgs args = new AudioFormFinishingEventArgs(FinishActionTypes.Cancel);
            OnAudioFormFinishing(args);
            if (args.Cancel)
            {
                return;
            }

            try
            {
                this.Cursor = Cursors.WaitCursor;

                // Uses Stop rather than Pause. CleanUp then closes the controller and, in
                // recording mode, deletes the files without raising any saving events.
                _audio.Stop();

                this.Hide();
                CleanUp();
            }
            catch (Exception exception)
            {
                MessageBox.Show(string.Format("There was a problem canceling dictation. Details: {0}", ExceptionMessages(exception)));
                cancelChanges = true;
            }
            finally
            {
                AudioFormFinishedEventArgs finishedArgs = new AudioFormFinishedEventArgs(FinishActionTypes.Cancel);
                finishedArgs.Canceled = cancelChanges;
                OnAudioFormFinished(finishedArgs);

                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Called on every position-timer tick with the controller's mode. The mode name becomes
        /// the status text, and the buttons allow only the fitting actions: Pause while recording
        /// or playing, Play and Record while paused or stopped. Any other mode only resets the
        /// colour and leaves the buttons as they were.
        /// </summary>
        protected virtual void OnAudioModeUpdated(AudioModes mode)
        {
            this.labelStatusBlink.Text = mode.ToString();
            switch (mode)
            {
                case AudioModes.Recording:
                    this.labelStatusBlink.ForeColor = Color.Red;
                    this.buttonPause.Enabled = true;
                    this.buttonPlay.Enabled = false;
                    this.buttonRecord.Enabled = false;
                    break;

                case AudioModes.Playing:
                    this.labelStatusBlink.ForeColor = Color.Green;
                    this.buttonPause.Enabled = true;
                    this.buttonPlay.Enabled = false;
                    this.buttonRecord.Enabled = false;
                    break;

                case AudioModes.Paused:
                    this.labelStatusBlink.ForeColor = Color.Black;
                    this.buttonPause.Enabled = false;
                    this.buttonPlay.Enabled = true;
                    this.buttonRecord.Enabled = true;
                    break;

                case AudioModes.Stopped:
                    this.labelStatusBlink.ForeColor = Color.Black;
                    this.buttonPause.Enabled = false;
                    this.buttonPlay.Enabled = true;
                    this.buttonRecord.Enabled = true;
                    break;

                default:
                    this.labelStatusBlink.ForeColor = Color.Black;
                    break;
            }
        }

        /// <summary>
        /// Toggling every 250 ms while recording gives a 500 ms blink cycle. In any other mode the
        /// label is forced visible, so it is not left hidden after recording stops.
        /// </summary>
        private void TimerBlinkTick(object sender, EventArgs e)
        {
            if (_audio == null)
            {
                return;
            }

            if (_audio.Mode == AudioModes.Recording)
            {
                labelStatusBlink.Visible = !labelStatusBlink.Visible;
            }
            else
            {
                labelStatusBlink.Visible = true;
            }
        }

        /// <summary>
        /// Has two independent steps. Closing the controller ignores any failure, and if Close
        /// throws, _audio keeps its reference. Deleting the audio file and its .org copy happens
        /// only in recording mode, and a failure there is shown to the user.
        /// </summary>
        protected void CleanUp()
        {
            try
            {
                _audio.Close();
                _audio = null;
            }
            catch (Exception)
            {
            }
            try
            {
                if (!_readOnly)
                {
                    File.Delete(_fileName);
                    File.Delete(_fileName + ".org");
                    _fileName = null;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format(
                    Strings.R_BasicAudioForm0009, ExceptionMessages(e)));
            }
        }

        private void timerPosition_Tick(object sender, EventArgs e)
        {
            if (_audio == null)
            {
                return;
            }

            // Reads mode, position and length once per tick so that every control shows the same
            // snapshot.
            AudioModes mode = _audio.Mode;
            int position = _audio.Position;
            int length = _audio.Length;

            OnAudioModeUpdated(mode);

            // Values are milliseconds, so 83500 is shown as 00:01:23.5000000.
            textBoxPosition.Text = TimeSpan.FromMilliseconds(position).ToString();
            textBoxLength.Text = TimeSpan.FromMilliseconds(length).ToString();

            _ignoreTrackbarChange = true;
            // Scales the position to the 0..1000 range and guards against a zero length. For
            // example, 15000 of 60000 gives 0.25 * 1000 = 250.
            trackBar.Value = length == 0 ? 0 : (int)(position / (float)length * trackBar.Maximum);
            _ignoreTrackbarChange = false;
        }

        /// <summary>
        /// Fires after the 120000 ms interval set in InitializeComponent, then sets DialogResult
        /// and saves as if the user had confirmed.
        /// </summary>
        private void timerTimeout_Tick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Save();
        }

        private void TrackBarScroll(object sender, EventArgs e)
        {
            if (_ignoreTrackbarChange)
            {
                return;
            }

            // Seeks the controller to the track bar position converted back into controller units.
            _audio.Seek(GetTrackBarPosition());
        }

        /// <summary>
        /// Converts the 0..1000 track bar value into controller units. A value of 250 with length
        /// 60000 gives 0.25 * 60000 = 15000. It reads _audio.Length, so a controller must exist.
        /// </summary>
        protected int GetTrackBarPosition()
        {
            return (int)(this.trackBar.Value / (float)this.trackBar.Maximum * _audio.Length);
        }
    }
}
