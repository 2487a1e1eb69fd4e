/*
 * Hosts speech-recognition ActiveX controls so a user can dictate into a text box, hear the
 * recorded speech played back with each spoken span highlighted, and save the text and audio as an
 * XML-serialized report or as plain text. Load registers the engine, selects a speaker, then
 * registers the mic button and the edit control bound to `_dictationText`. Closing saves the
 * speaker and unregisters everything once. Commands arrive from buttons or from Ctrl+Alt+Shift key
 * chords, which go to a thread-pool thread and come back to the UI thread. The static
 * `CurrentProcess` and the static locks are shared by every instance; a background thread running
 * `PlayTickCounter` moves the highlight until `_playbackEndEvent` is set. Save raises finishing,
 * saving, saved and finished events in that order around writing, then deletes its temporary
 * files.
 */
namespace Meltavex.Common.Multimedia
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using Meltavex.Common;
    using Meltavex.Common.Configuration;
    using Meltavex.Common.Multimedia.Messages;
    using Meltavex.Libraries.WindowsControls;
    using Meltavex.Integration.RIS;


    /// <summary>
    /// Displays a form which records by voice.
    /// </summary>
    public class VoiceRecognitionForm : AudioForm
    {
        /// <summary>
        /// An enum representing what process the <see cref="VoiceRecognitionForm"/> object is currently performing.
        /// </summary>
        public enum ProcessInProgress
        {
            /// <summary>
            /// The VoiceRecognitionForm is idle. No activity.
            /// </summary>
            PROCESS_IDLE,
            /// <summary>
            /// The VoiceRecognitionForm is currently recording and transcribing speech.
            /// </summary>
            PROCESS_TRANSCRIBING,
            /// <summary>
            /// The VoiceRecognitionForm is currently playing back.
            /// </summary>
            PROCESS_PLAYING,
            /// <summary>
            /// The VoiceRecognitionForm is currently saving to persistent storage.
            /// </summary>
            PROCESS_SAVING
        }

        /// <summary>
        /// Lock object to make sure only one thread changes the microphone state at a given time.
        /// </summary>
        static object _micStateLock = new object();
        /// <summary>
        /// Lock object to make sure only one thread uses _dragonDictEdit at a given time.
        /// </summary>
        static object _dictEditLock = new object();
        /// <summary>
        /// Lock object to make sure only one thread can append to the text box.
        /// </summary>
        static object _dictationLock = new object();
        /// <summary>
        /// The current process being executed by the VoiceRecognitionForm.
        /// </summary>
        public static ProcessInProgress CurrentProcess = ProcessInProgress.PROCESS_IDLE;
        /// <summary>
        /// Shared by all instances and used only by Save to name its temporary files:
        /// `random.Next()` returns a non-negative int, so a save produces names such as 12345.nrd,
        /// 12345.idx, 12345.wav and 12345.mp3.
        /// </summary>
        static Random random = new Random();


        /// <summary>
        /// Imports the GetForegroundWindow function from the user32.dll library.
        /// </summary>
        /// <returns>Handle to the foreground window.</returns>
        /// <remarks>Exposes unmanaged code.</remarks>
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
        /// <summary>
        /// Imports the GetWindowThreadProcessId from the user32.dll library.
        /// </summary>
        /// <param name="hWnd">Handle to the window referenced.</param>
        /// <param name="lpdwProcessId">OUT - Process ID of the window.</param>
        /// <returns>Thread ID associated with the process or window.</returns>
        /// <remarks>Exposes unmanaged code.</remarks>
        [DllImport("user32.dll")]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);
        /// <summary>
        /// Path to a local directory where Voice Recognition can store files.
        /// </summary>
        string _voiceRecognitionLocalFolder = Path.Combine(Settings.LocalUserFolder, "Dictations");
        /// <summary>
        /// ArrayList with data about where to display the text for playback.
        /// </summary>
        ArrayList _playbackInformation = new ArrayList();
        /// <summary>
        /// Signifies the thread responsible for the playback process has been stopped.
        /// </summary>
        AutoResetEvent _playbackEndEvent = new AutoResetEvent(false);
        /// <summary>
        /// Signaled when the Dragon speaker has changed.
        /// </summary>
        ManualResetEvent _speakerChangedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Signaled when the Dragon speaker is closing.
        /// </summary>
        ManualResetEvent _dragonEngineClosingEvent = new ManualResetEvent(false);

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _buttonSignSave;
        /// <summary>
        /// Set by the Sign and Save button and by the S key command. Save copies it into a local
        /// and clears it before anything else, so a signing request never carries over to a later
        /// save, even one that is vetoed. ResetForm clears it again.
        /// </summary>
        bool _signReport = false;
        /// <summary>
        /// Becomes true when SetDragonSpeaker opens the new-speaker dialog. While it is true,
        /// Record leaves the microphone alone.
        /// </summary>
        private bool _showReportSigner = false;
        private System.Windows.Forms.GroupBox groupBox1;
        private AxDNSTools.AxDgnEngineControl _dragonEngineControl;
        private AxDNSTools.AxDgnMicBtn _dragonMicButton;
        private AxDNSTools.AxDgnDictEdit _dragonDictEdit;
        private System.Windows.Forms.TextBox _dictationText;
        /// <summary>
        /// Makes UnregisterDragonControls do its work at most once per form instance. The flag is
        /// set before any step runs, so a step that throws does not allow a second attempt.
        /// </summary>
        private bool _performedTranscribeDone = false;
        /// <summary>
        /// True only after `_dragonEngineControl.Register` succeeds and false again after the final
        /// unregister. SetDragonSpeaker throws unless it is true.
        /// </summary>
        private bool _voiceRecFormRegistered = false;
        /// <summary>
        /// Tracked by the callers of InitializeDragonObjects and UnInitializeDragonObjects (load,
        /// close, ShowForRecording and the mic-state handler) to decide whether the engine settings
        /// are currently applied for this form.
        /// </summary>
        private bool _dragonEnginesInitialized = false;
        /// <summary>
        /// Guard checked inside InitializeDragonObjects and UnInitializeDragonObjects themselves,
        /// so a repeated call logs and returns instead of reapplying or restoring the settings
        /// twice.
        /// </summary>
        private bool _dictationInitialized = false;
        /// <summary>
        /// Session file passed to ShowForPlaying; LoadFileToPlay reads it, and null means nothing
        /// is loaded.
        /// </summary>
        private string _filenameToPlay;
        private System.Windows.Forms.Button _rewindButton;
        private System.Windows.Forms.Button _fastForwardButton;
        private System.Windows.Forms.Button _stopButton;
        private System.Windows.Forms.Button _playButton;
        /// <summary>
        /// `Environment.TickCount` in milliseconds when playback started. PlayTickCounter subtracts
        /// it from the current tick count to get the elapsed playback time.
        /// </summary>
        private long _startTime = 0;
        /// <summary>
        /// Character offset in `_dictationText` where the next playback starts. Any text change
        /// resets it to 0, and the no-speech handler moves it past the span it reports.
        /// </summary>
        private int _currentEndingPosition = 0;
        /// <summary>
        /// Caret position captured, together with the next field, each time the engine reports what
        /// it is now playing.
        /// </summary>
        private int _initialSelStart = 0;
        private int _initialSelLength = 0;
        /// <summary>
        /// Running total of the durations of the now-playing entries PlayTickCounter has already
        /// passed. It is compared with elapsed time to decide when to move to the next entry, and
        /// is reset to 0 for each new playback list.
        /// </summary>
        private long _totalDuration = 0;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxStandardReports;
        /// <summary>
        /// This field and the next hold the engine option values read before
        /// InitializeDragonObjects overrides them. UnInitializeDragonObjects writes them back.
        /// </summary>
        private object valueMasterUseTranscriptionDomains;
        private object valueBackgroundMode;
        private Meltavex.Libraries.WindowsControls.SliderBar sliderBarTextSize;
        private System.Windows.Forms.Label labelSmallA;
        private System.Windows.Forms.Label labelBigA;
        /// <summary>
        /// Saved microphone-proximity option, restored alongside the other two saved values.
        /// </summary>
        private object valueMicProximity;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public VoiceRecognitionForm() : base()
        {
            // Only creates and lays out the controls. Engine registration waits until the Load
            // event, when the text box has a window handle that can be passed to the edit control.
            InitializeComponent();
        }
        /// <summary>
        /// Used by the designer to release any open resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // `components` is null when the designer created no container-owned components, so it
            // is checked before disposing. The base form then releases the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Designer Collection
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VoiceRecognitionForm));
            this._dragonEngineControl = new AxDNSTools.AxDgnEngineControl();
            this._dragonMicButton = new AxDNSTools.AxDgnMicBtn();
            this._dragonDictEdit = new AxDNSTools.AxDgnDictEdit();
            this._fastForwardButton = new System.Windows.Forms.Button();
            this._rewindButton = new System.Windows.Forms.Button();
            this._stopButton = new System.Windows.Forms.Button();
            this._playButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._buttonSignSave = new System.Windows.Forms.Button();
            this.comboBoxStandardReports = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this._dictationText = new System.Windows.Forms.TextBox();
            this.sliderBarTextSize = new Meltavex.Libraries.WindowsControls.SliderBar();
            this.labelSmallA = new System.Windows.Forms.Label();
            this.labelBigA = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._dragonEngineControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._dragonMicButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._dragonDictEdit)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(241, 283);
            this.buttonSave.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(402, 283);
            this.buttonCancel.Size = new System.Drawing.Size(65, 23);
            this.buttonCancel.TabIndex = 2;
            // 
            // labelContext
            // 
            this.labelContext.AcceptsReturn = false;
            this.labelContext.Cursor = System.Windows.Forms.Cursors.Default;
            this.labelContext.Location = new System.Drawing.Point(12, 69);
            this.labelContext.Size = new System.Drawing.Size(455, 35);
            this.labelContext.Text = "Patient Information";
            // 
            // _dragonEngineControl
            // 
            this._dragonEngineControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._dragonEngineControl.Enabled = true;
            this._dragonEngineControl.Location = new System.Drawing.Point(241, 199);
            this._dragonEngineControl.Name = "_dragonEngineControl";
            this._dragonEngineControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("_dragonEngineControl.OcxState")));
            this._dragonEngineControl.Size = new System.Drawing.Size(16, 15);
            this._dragonEngineControl.TabIndex = 17;
            this._dragonEngineControl.SpeakerChanged += new System.EventHandler(this._dragonEngineControl_SpeakerChanged);
            this._dragonEngineControl.DialogClosed += new AxDNSTools._DDgnEngineControlEvents_DialogClosedEventHandler(this._dragonEngineControl_DialogClosed);
            this._dragonEngineControl.SpeakerClosing += new System.EventHandler(this._dragonEngineControl_SpeakerClosing);
            // 
            // _dragonMicButton
            // 
            this._dragonMicButton.Enabled = true;
            this._dragonMicButton.Location = new System.Drawing.Point(10, 16);
            this._dragonMicButton.Name = "_dragonMicButton";
            this._dragonMicButton.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("_dragonMicButton.OcxState")));
            this._dragonMicButton.Size = new System.Drawing.Size(106, 40);
            this._dragonMicButton.TabIndex = 0;
            this._dragonMicButton.TabStop = false;
            this._dragonMicButton.MicStateEvent += new AxDNSTools._DDgnMicBtnEvents_MicStateEventHandler(this._dragonMicButton_MicStateEvent);
            // 
            // _dragonDictEdit
            // 
            this._dragonDictEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._dragonDictEdit.Enabled = true;
            this._dragonDictEdit.Location = new System.Drawing.Point(456, 53);
            this._dragonDictEdit.Name = "_dragonDictEdit";
            this._dragonDictEdit.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("_dragonDictEdit.OcxState")));
            this._dragonDictEdit.Size = new System.Drawing.Size(16, 15);
            this._dragonDictEdit.TabIndex = 16;
            this._dragonDictEdit.TabStop = false;
            this._dragonDictEdit.PlaybackBeginning += new System.EventHandler(this._dragonDictEdit_PlaybackBeginning);
            this._dragonDictEdit.PlaybackStopped += new System.EventHandler(this._dragonDictEdit_PlaybackStopped);
            this._dragonDictEdit.PlaybackNowPlaying += new AxDNSTools._DDgnDictEditEvents_PlaybackNowPlayingEventHandler(this._dragonDictEdit_PlaybackNowPlaying);
            this._dragonDictEdit.PlaybackNoSpeech += new AxDNSTools._DDgnDictEditEvents_PlaybackNoSpeechEventHandler(this._dragonDictEdit_PlaybackNoSpeech);
            // 
            // _fastForwardButton
            // 
            this._fastForwardButton.Image = ((System.Drawing.Image)(resources.GetObject("_fastForwardButton.Image")));
            this._fastForwardButton.Location = new System.Drawing.Point(194, 16);
            this._fastForwardButton.Name = "_fastForwardButton";
            this._fastForwardButton.Size = new System.Drawing.Size(30, 23);
            this._fastForwardButton.TabIndex = 4;
            this._fastForwardButton.TabStop = false;
            this._fastForwardButton.Click += new System.EventHandler(this._fastForwardButton_Click);
            // 
            // _rewindButton
            // 
            this._rewindButton.Image = ((System.Drawing.Image)(resources.GetObject("_rewindButton.Image")));
            this._rewindButton.Location = new System.Drawing.Point(164, 16);
            this._rewindButton.Name = "_rewindButton";
            this._rewindButton.Size = new System.Drawing.Size(30, 23);
            this._rewindButton.TabIndex = 3;
            this._rewindButton.TabStop = false;
            this._rewindButton.Click += new System.EventHandler(this._rewindButton_Click);
            // 
            // _stopButton
            // 
            this._stopButton.Image = ((System.Drawing.Image)(resources.GetObject("_stopButton.Image")));
            this._stopButton.Location = new System.Drawing.Point(134, 16);
            this._stopButton.Name = "_stopButton";
            this._stopButton.Size = new System.Drawing.Size(30, 23);
            this._stopButton.TabIndex = 2;
            this._stopButton.TabStop = false;
            this._stopButton.Click += new System.EventHandler(this._stopButton_Click);
            // 
            // _playButton
            // 
            this._playButton.Image = ((System.Drawing.Image)(resources.GetObject("_playButton.Image")));
            this._playButton.Location = new System.Drawing.Point(104, 16);
            this._playButton.Name = "_playButton";
            this._playButton.Size = new System.Drawing.Size(30, 23);
            this._playButton.TabIndex = 1;
            this._playButton.TabStop = false;
            this._playButton.Click += new System.EventHandler(this._playButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._fastForwardButton);
            this.groupBox1.Controls.Add(this._rewindButton);
            this.groupBox1.Controls.Add(this._stopButton);
            this.groupBox1.Controls.Add(this._playButton);
            this.groupBox1.Controls.Add(this._dragonMicButton);
            this.groupBox1.Location = new System.Drawing.Point(12, 9);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(233, 48);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // _buttonSignSave
            // 
            this._buttonSignSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._buttonSignSave.BackColor = System.Drawing.SystemColors.Control;
            this._buttonSignSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._buttonSignSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._buttonSignSave.Location = new System.Drawing.Point(311, 283);
            this._buttonSignSave.Name = "buttonSignSave";
            this._buttonSignSave.Size = new System.Drawing.Size(86, 23);
            this._buttonSignSave.TabIndex = 1;
            this._buttonSignSave.Text = Strings.R_VoiceRecognitionForm0001;
            this._buttonSignSave.UseVisualStyleBackColor = false;
            this._buttonSignSave.Click += new System.EventHandler(this._buttonSignSave_Click);
            // 
            // comboBoxStandardReports
            // 
            this.comboBoxStandardReports.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxStandardReports.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.comboBoxStandardReports.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.comboBoxStandardReports.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStandardReports.DropDownWidth = 300;
            this.comboBoxStandardReports.FormattingEnabled = true;
            this.comboBoxStandardReports.Location = new System.Drawing.Point(337, 26);
            this.comboBoxStandardReports.MaxDropDownItems = 80;
            this.comboBoxStandardReports.Name = "comboBoxStandardReports";
            this.comboBoxStandardReports.Size = new System.Drawing.Size(130, 21);
            this.comboBoxStandardReports.Sorted = true;
            this.comboBoxStandardReports.TabIndex = 3;
            this.comboBoxStandardReports.TabStop = false;
            this.comboBoxStandardReports.Visible = false;
            this.comboBoxStandardReports.SelectionChangeCommitted += new System.EventHandler(this.comboBoxStandardReports_SelectionChangeCommitted);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(336, 10);
            this.label3.Name = "lblStandardReports";
            this.label3.Size = new System.Drawing.Size(90, 13);
            this.label3.TabIndex = 26;
            this.label3.Text = "Standard Reports";
            this.label3.Visible = false;
            // 
            // _dictationText
            // 
            this._dictationText.AcceptsReturn = true;
            this._dictationText.AcceptsTab = true;
            this._dictationText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._dictationText.HideSelection = false;
            this._dictationText.Location = new System.Drawing.Point(12, 110);
            this._dictationText.Multiline = true;
            this._dictationText.Name = "_dictationText";
            this._dictationText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._dictationText.Size = new System.Drawing.Size(455, 168);
            this._dictationText.TabIndex = 4;
            this._dictationText.TextChanged += new System.EventHandler(this._dictationText_TextChanged);
            // 
            // sliderBarTextSize
            // 
            this.sliderBarTextSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.sliderBarTextSize.Location = new System.Drawing.Point(37, 283);
            this.sliderBarTextSize.MaxValue = 13;
            this.sliderBarTextSize.MinValue = 1;
            this.sliderBarTextSize.Name = "sliderBarTextSize";
            this.sliderBarTextSize.ShowGrip = true;
            this.sliderBarTextSize.Size = new System.Drawing.Size(98, 21);
            this.sliderBarTextSize.TabIndex = 27;
            this.sliderBarTextSize.ThumbHeight = 15;
            this.sliderBarTextSize.ThumbWidth = 8;
            this.sliderBarTextSize.Value = 1;
            this.sliderBarTextSize.ValueChanged += new System.EventHandler(this.sliderBarTextSize_ValueChanged);
            // 
            // labelSmallA
            // 
            this.labelSmallA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelSmallA.AutoSize = true;
            this.labelSmallA.Location = new System.Drawing.Point(22, 287);
            this.labelSmallA.Name = "labelSmallA";
            this.labelSmallA.Size = new System.Drawing.Size(14, 13);
            this.labelSmallA.TabIndex = 28;
            this.labelSmallA.Text = "A";
            // 
            // labelBigA
            // 
            this.labelBigA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelBigA.AutoSize = true;
            this.labelBigA.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.labelBigA.Location = new System.Drawing.Point(133, 282);
            this.labelBigA.Name = "labelBigA";
            this.labelBigA.Size = new System.Drawing.Size(23, 24);
            this.labelBigA.TabIndex = 29;
            this.labelBigA.Text = "A";
            // 
            // VoiceRecognitionForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(481, 337);
            this.Controls.Add(this.labelSmallA);
            this.Controls.Add(this.sliderBarTextSize);
            this.Controls.Add(this._dictationText);
            this.Controls.Add(this._dragonDictEdit);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.comboBoxStandardReports);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._buttonSignSave);
            this.Controls.Add(this._dragonEngineControl);
            this.Controls.Add(this.labelBigA);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(414, 205);
            this.Name = "VoiceRecognitionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultLocation;
            this.Text = "Instant Transcription";
            this.TopMost = true;
            this.Activated += new System.EventHandler(this.VoiceRecognitionForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VoiceRecognitionForm_FormClosing);
            this.Load += new System.EventHandler(this.VoiceRecognitionForm_Load);
            this.Controls.SetChildIndex(this.labelBigA, 0);
            this.Controls.SetChildIndex(this.labelContext, 0);
            this.Controls.SetChildIndex(this._dragonEngineControl, 0);
            this.Controls.SetChildIndex(this._buttonSignSave, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.buttonSave, 0);
            this.Controls.SetChildIndex(this.comboBoxStandardReports, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this._dragonDictEdit, 0);
            this.Controls.SetChildIndex(this._dictationText, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.sliderBarTextSize, 0);
            this.Controls.SetChildIndex(this.labelSmallA, 0);
            ((System.ComponentModel.ISupportInitialize)(this._dragonEngineControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._dragonMicButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._dragonDictEdit)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        #region Handle Loading / Showing Form
        /// <summary>
        /// Registers the Dragon controls and sets up the current speaker.
        /// </summary>
        private void InitializeDragonControls()
        {
            // Register the dragon engine.
            try
            {
                // Lazy-load registration of the engine control. Every later engine call in this
                // class depends on it succeeding.
                Trace.WriteLine("<Dictation> Registering Dragon Engine: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                _dragonEngineControl.Register(DNSTools.DgnRegisterConstants.DGN_REG_LAZY_LOAD);
                // Set only after Register returns, so a failed registration leaves
                // SetDragonSpeaker refusing to run.
                _voiceRecFormRegistered = true;
                Trace.WriteLine("<Dictation> Dragon Engine Registered: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                Trace.WriteLine("<Dictation> Setting Dragon EngineUI: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                // Engine messages are shown in the balloon style.
                _dragonEngineControl.EngineUI = DNSTools.DgnEngineUIConstants.DGN_UI_BALLOON;
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine("<Dictation> Error registering dragon engine. " + ex.ToString());
                // Wraps the failure in a resource-text ApplicationException. The Load handler
                // wraps it once more, so the original error sits two InnerException levels down.
                throw new ApplicationException(Strings.R_VoiceRecognitionForm0025, ex);
            }

            // Set the current speaker.
            SetDragonSpeaker();

            // Register the dragon microphone button.
            Trace.WriteLine("<Dictation> Registering Dragon Microphone control: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
            // The mic button is registered only after a speaker has been selected. If
            // SetDragonSpeaker throws, registration stops here and the button and edit control
            // stay unregistered.
            _dragonMicButton.Register(DNSTools.DgnRegisterConstants.DGN_REG_LAZY_LOAD);
            // Fixed size overriding the designer's 106x40 once the control is live.
            _dragonMicButton.Width = 85;
            _dragonMicButton.Height = 23;
            _dragonMicButton.Visible = true;

            // Register the dictation control with the dragon engine.
            Trace.WriteLine("<Dictation> Registering Custom Dragon Edit Control: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
            // Binds the edit control to the text box's window handle, passed as an int, so
            // recognized text and playback selections land in `_dictationText`.
            _dragonDictEdit.Register(this._dictationText.Handle.ToInt32(),
                DNSTools.DgnRegisterConstants.DGN_REG_LAZY_LOAD);
            _dragonDictEdit.hWndActivate = 0; //Force dragon dictedit to capture player back button commands...
            _dragonDictEdit.ShowResultsBox = false;
            // Kept off until InitializeDragonObjects turns it on, so the edit control does not
            // work with the engine before its options and compatibility modules are set.
            _dragonDictEdit.CtlEnabled = false;

            // When RestoreDictationState is false, the engine settings are applied once here for
            // the form's lifetime. When it is true, ShowForRecording applies them each time the
            // form is shown and the mic-state handler can remove them while the form is hidden.
            if (!RestoreDictationState && !_dragonEnginesInitialized)
            {
                InitializeDragonObjects();
                _dragonEnginesInitialized = true;
            }
        }
        /// <summary>
        /// Saves the speaker and unregisters the Dragon controls.
        /// </summary>
        private void UnregisterDragonControls()
        {
            // A second close or repeated call does nothing.
            if (!_performedTranscribeDone)
            {
                _performedTranscribeDone = true;
                // Mirror of the load-time rule: outside restore mode the settings applied at load
                // are removed before the speaker is saved.
                if (!RestoreDictationState && _dragonEnginesInitialized)
                {
                    UnInitializeDragonObjects();

                    _dragonEnginesInitialized = false;
                }
                // 2) Save the speaker.
                ManualResetEvent loadEvent = new ManualResetEvent(false);
                // Saving the speaker can take a while, so a notification is shown on a thread-pool
                // thread through the delegate's BeginInvoke and told to finish through
                // `loadEvent`.
                try
                {
                    Trace.WriteLine("<Dictation> Calling SpeakerSave(): " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                    SavingUserProfileProgress progress = new SavingUserProfileProgress(this.ShowSavingUserProfileProgress);
                    progress.BeginInvoke(loadEvent, null, null);
                    // A failure here is only traced, so the controls below are still unregistered.
                    _dragonEngineControl.SpeakerSave();
                }
                catch (System.Exception ex)
                {
                    Trace.WriteLine("<Dictation> Error saving speaker. " + ex.ToString());
                }
                finally
                {
                    // Set in `finally` so the progress notification ends even when SpeakerSave
                    // throws.
                    loadEvent.Set();
                }

                // 3) Unregister the Dragon Controls.
                Trace.WriteLine("<Dictation> Calling _dragonDictEdit.UnRegister(): " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                // Unregistering runs in the reverse order of registration: edit control, then mic
                // button, then the engine the other two depend on.
                _dragonDictEdit.UnRegister();
                Trace.WriteLine("<Dictation> Calling _dragonMicButton.UnRegister(): " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                _dragonMicButton.UnRegister();
                Trace.WriteLine("<Dictation> Calling _dragonEngineControl.UnRegister(): " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                _dragonEngineControl.UnRegister(true);
                // Cleared so any later SetDragonSpeaker call throws instead of touching an
                // unregistered engine.
                _voiceRecFormRegistered = false;
            }
        }
        /// <summary>
        /// Used to create a new speaker, or load an existing speaker based upon the Dictation ID of the current user.
        /// </summary>
        private void SetDragonSpeaker()
        {
            // Needs a registered engine. Without one, the else branch throws the resource-text
            // exception with no inner exception.
            if (_voiceRecFormRegistered)
            {
                try
                {
                    Trace.WriteLine("<Dictation> Setting User: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                    string speakerTopic = "";
                    // The speaker is looked up by the Windows user name of the current process,
                    // despite the variable's name.
                    string currentWorkstation = System.Environment.UserName;
                    string existingDictationID = null;

                    Trace.WriteLine("<Dictation> Current User: " + currentWorkstation + " " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                    // A speaker already loaded in the engine is kept as is, and the method returns
                    // without any topic selection or wait.
                    if (!_dragonEngineControl.Speaker.Equals(""))
                    {
                        Trace.WriteLine("<Dictation> Dragon speaker is already loaded: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                        return;
                    }

                    // Takes the first speaker whose name equals the user name ignoring case, so
                    // user "jsmith" matches a speaker named "JSmith".
                    foreach (object currentSpeaker in _dragonEngineControl.Speakers)
                    {
                        if (string.Compare(currentSpeaker.ToString(), currentWorkstation, true) == 0)
                        {
                            existingDictationID = currentSpeaker.ToString();
                            Trace.WriteLine("<Dictation> Dragon speaker found for current user: " + existingDictationID + " " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                            break;
                        }
                    }

                    if (existingDictationID == null)
                    {
                        Trace.WriteLine("<Dictation> Speaker does not exist: " + DateTime.Now.ToString("HH:mm:ss FFFF"));

                        // With no matching speaker, the engine's new-speaker dialog is shown,
                        // parented to the text box's container, if the engine reports it
                        // available. Either way control then reaches the final empty-speaker
                        // check, which throws if still no speaker is loaded.
                        if (_dragonEngineControl.DlgStatusGet(DNSTools.DgnDialogConstants.DGN_DLG_SPEAKER_NEW) == DNSTools.DgnDlgStatusConstants.DGN_DLGSTATUS_AVAILABLE)
                        {
                            Trace.WriteLine("<Dictation> Using Dragon to create new speaker: " + DateTime.Now.ToString("HH:mm:ss FFFF"));

                            // Marks that a speaker is being created, which keeps Record from
                            // turning the microphone on.
                            _showReportSigner = true;
                            _dragonEngineControl.DlgShow(DNSTools.DgnDialogConstants.DGN_DLG_SPEAKER_NEW,
                                this._dictationText.Parent.Handle.ToInt32());
                        }
                    }
                    else
                    {
                        Trace.WriteLine("<Dictation> Getting topics for Dragon user: " + existingDictationID + " " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                        // Each topic overwrites the last, so the final topic in the engine's list
                        // is used: with topics A, B and C, C is selected.
                        foreach (object topic in _dragonEngineControl.get_Topics(existingDictationID))
                        {
                            speakerTopic = topic.ToString();
                        }
                        Trace.WriteLine("<Dictation> Topics retrieved: " + DateTime.Now.ToString("HH:mm:ss FFFF"));

                        if (speakerTopic != "")
                        {
                            // Reset before the selection call so that only a SpeakerChanged raised
                            // after it, through `_dragonEngineControl_SpeakerChanged`, releases
                            // the wait below.
                            _speakerChangedEvent.Reset();
                            Trace.WriteLine("<Dictation> Calling SpeakerTopicSelect. User: " + existingDictationID + " Topic: " + speakerTopic + " " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                            _dragonEngineControl.SpeakerTopicSelect(existingDictationID, speakerTopic);

                            // Blocks the calling thread (the UI thread during Load) for up to 60
                            // seconds. A timeout becomes an exception, which the catch below
                            // rewraps.
                            if (_speakerChangedEvent.WaitOne(TimeSpan.FromSeconds(60.0), false))
                                Trace.WriteLine("<Dictation> SpeakerTopicSelect completed: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                            else
                            {
                                Trace.WriteLine("<Dictation> SpeakerTopicSelect timed out: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                                throw new ApplicationException("Timed out selecting a speaker topic.");
                            }
                        }
                        else
                        {
                            //This case seems odd because there should be at least be a "default topic" available. However, there occasionally comes a circumstance where this can occur.
                            //This can be overcome by deleting the HKEY_CURRENT_USER\Software\Dragon_Systems\NaturallySpeaking 9\UserData\<current user id> key.
                            MessageBox.Show(String.Format(Strings.R_VoiceRecognitionForm0026, existingDictationID));
                            // A speaker with no topics is deleted from the engine, and the load
                            // then fails.
                            _dragonEngineControl.SpeakerDelete(existingDictationID);

                            throw new ApplicationException("No Dragon speaker selected.");
                        }
                    }
                    
                    //If execution made it to this point, then something seems to be hung up. Trigger an exception.
                    if (_dragonEngineControl.Speaker.Equals(""))
                    {
                        // Reached after the new-speaker branch or a completed topic selection. An
                        // empty speaker name at this point means load cannot continue.
                        Trace.WriteLine("<Dictation> Dragon speaker is empty: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                        throw new ApplicationException("No Dragon speaker selected.");
                    }

                    
                }
                catch (System.Exception ex)
                {
                    Trace.WriteLine("<Dictation> Error loading/creating user. " + ex.ToString());
                    // Every failure above, including the ones thrown on purpose, is rewrapped with
                    // the full text of the original exception folded into the message instead of
                    // attached as an inner exception.
                    throw new ApplicationException(Strings.R_VoiceRecognitionForm0027 + ex.ToString());
                }
            }
            else
            {
                Trace.WriteLine("<Dictation> Dragon engine not registered.");
                throw new ApplicationException(Strings.R_VoiceRecognitionForm0027);
            }
        }
        /// <summary>
        /// Initializes the dragon controls.
        /// </summary>
        private void InitializeDragonObjects()
        {
            try
            {
                // Repeated initialization is ignored, so the option values saved on the first call
                // are not overwritten with this form's own settings.
                if (_dictationInitialized)
                {
                    Trace.WriteLine("<Dictation> Attempted to initialize Dragon objects when already initialized: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                    return;
                }

                // Modules are unloaded, reconfigured and loaded again in that order; the settings
                // below take effect at the load call.
                _dragonEngineControl.UnloadCompatibilityModules();

                Trace.WriteLine("<Dictation> Setting Dragon Compatibility Modules: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_DEFAULT, -1, false);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_CONTACTS, -1, false);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_EDIT, -1, false);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_FORMATTING, -1, false);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_VOICECOMMANDS, -1, false);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_ONLINEAUTOTEXT, -1, false);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_AUTOTEXTSTATS, -1, false);
                // The auto-text statistics module is set twice: first off for the -1 handle like
                // the others, then on for this form's own window handle.
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_AUTOTEXTSTATS, this.Handle.ToInt32(), true);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_AUTOFORMAT, -1, false);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_FINGERPRINTING, -1, false);
                _dragonEngineControl.LoadCompatibilityModules();

                Trace.WriteLine("<Dictation> Saving Dragon Engine Options: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                // Current option values are captured before being overridden so
                // UnInitializeDragonObjects can put them back exactly.
                valueMasterUseTranscriptionDomains = _dragonEngineControl.get_Option(DNSTools.DgnEngineOptionConstants.DGN_OPT_MASTER_USE_TRANSCRIPTION_DOMAINS);
                valueBackgroundMode = _dragonEngineControl.get_Option(DNSTools.DgnEngineOptionConstants.DGN_OPT_BACKGROUND_MODE);
                valueMicProximity = _dragonEngineControl.get_Option(DNSTools.DgnEngineOptionConstants.DGN_OPT_MIC_PROXIMITY);

                Trace.WriteLine("<Dictation> Setting Dragon Engine Options: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                // Turns off transcription domains and background mode and sets mic proximity to 0
                // while this form owns the engine.
                _dragonEngineControl.set_Option(DNSTools.DgnEngineOptionConstants.DGN_OPT_MASTER_USE_TRANSCRIPTION_DOMAINS, false);
                _dragonEngineControl.set_Option(DNSTools.DgnEngineOptionConstants.DGN_OPT_BACKGROUND_MODE, false);
                _dragonEngineControl.set_Option(DNSTools.DgnEngineOptionConstants.DGN_OPT_MIC_PROXIMITY, 0);

                Trace.WriteLine("<Dictation> Enabling Dragon Edit Control: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                // The edit control is enabled last, and `_dictationInitialized` is set only after
                // every step above succeeded. A failure leaves the guard false and is rethrown as
                // an ApplicationException.
                _dragonDictEdit.CtlEnabled = true;
                _dictationInitialized = true;
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine("<Dictation> Error initializing dragon objects. " + ex.ToString());
                throw new ApplicationException(Strings.R_VoiceRecognitionForm0025, ex);
            }
        }
        /// <summary>
        /// Uninitializes the dragon controls.
        /// </summary>
        private void UnInitializeDragonObjects()
        {
            try
            {
                // Nothing to undo if initialization never completed.
                if (!_dictationInitialized)
                {
                    Trace.WriteLine("<Dictation> Attempted to uninitialize Dragon objects when not initialized: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                    return;
                }

                // Cleared before the restore work. If a step below throws, later calls return
                // early and the remaining steps are not retried.
                _dictationInitialized = false;

                Trace.WriteLine("<Dictation> Disabling Dragon Edit Control: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                _dragonDictEdit.CtlEnabled = false;

                Trace.WriteLine("<Dictation> Restoring Dragon Engine Options: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                // Writes back the values saved by InitializeDragonObjects.
                _dragonEngineControl.set_Option(DNSTools.DgnEngineOptionConstants.DGN_OPT_MASTER_USE_TRANSCRIPTION_DOMAINS, valueMasterUseTranscriptionDomains);
                _dragonEngineControl.set_Option(DNSTools.DgnEngineOptionConstants.DGN_OPT_BACKGROUND_MODE, valueBackgroundMode);
                _dragonEngineControl.set_Option(DNSTools.DgnEngineOptionConstants.DGN_OPT_MIC_PROXIMITY, valueMicProximity);

                Trace.WriteLine("<Dictation> Calling UnloadCompatibilityModules(): " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                // Modules are again unloaded first and loaded at the end. Every module is set back
                // on for the -1 handle; the per-handle auto-text setting made at initialization is
                // not set here.
                _dragonEngineControl.UnloadCompatibilityModules();

                Trace.WriteLine("<Dictation> Restoring Dragon Compatibility Modules: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_DEFAULT, -1, true);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_CONTACTS, -1, true);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_EDIT, -1, true);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_FORMATTING, -1, true);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_VOICECOMMANDS, -1, true);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_ONLINEAUTOTEXT, -1, true);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_AUTOTEXTSTATS, -1, true);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_AUTOFORMAT, -1, true);
                _dragonEngineControl.set_CompatibilityModule(DNSTools.DgnCompatibilityModuleConstants.DGN_COMPAT_FINGERPRINTING, -1, true);
                _dragonEngineControl.LoadCompatibilityModules();
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine("<Dictation> Error uninitializing dragon objects. " + ex.ToString());
                throw new ApplicationException(Strings.R_VoiceRecognitionForm0025, ex);
            }
        }
        /// <summary>
        /// Occurs when text in the dictation text area changes.
        /// </summary>
        private void _dictationText_TextChanged(object sender, System.EventArgs e)
        {
            // Any text change, including text the engine inserts, sends the next playback back to
            // the start of the text. The lock matches the playback handlers that write the same
            // field.
            lock (_dictationLock)
            {
                Trace.WriteLine("<Dictation> Text Changed Event.");
                _currentEndingPosition = 0;
            }
        }
        /// <summary>
        /// Occurs when the form is activated.
        /// </summary>
        /// <param name="sender">The form.</param>
        /// <param name="e">Event arguments.</param>
        private void VoiceRecognitionForm_Activated(object sender, System.EventArgs e)
        {
            // Runs on every activation so the error label, the standard-reports list and focus
            // reflect base state that may have changed while the form was inactive.
            Trace.WriteLine("<Dictation> Activated Event.");
            ShowErrorMessage();
            ShowReportLabelBox();
            SetFocus();
        }
        /// <summary>
        /// Occurs when the form is loading. Shows a splash screen while the Dragon controls are registered.
        /// </summary>
        /// <param name="sender">The form.</param>
        /// <param name="e">Event arguments.</param>
        private void VoiceRecognitionForm_Load(object sender, System.EventArgs e)
        {
            // The splash notification runs on a thread-pool thread and closes when `loadEvent` is
            // set in `finally`, whether or not control initialization succeeds.
            ManualResetEvent loadEvent = new ManualResetEvent(false);
            try
            {
                Trace.WriteLine(String.Format("<Dictation> Voice Recognition Form Load Event: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                VoiceRecognitionFormLoadEvent splash = new VoiceRecognitionFormLoadEvent(this.DisplaySplashScreen);
                splash.BeginInvoke(loadEvent, null, null);
                // Registration runs on the UI thread, which is why the splash has to run on a
                // separate thread to stay responsive.
                InitializeDragonControls();
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine("<Dictation> Error loading Voice Recognition Form. " + ex.ToString());
                // Any failure ends the Load handler here, so the error label, font and focus steps
                // below run only after a successful initialization.
                throw new ApplicationException(Strings.R_VoiceRecognitionForm0023, ex);
            }
            finally
            {
                loadEvent.Set();
            }

            ShowErrorMessage();
            // Restores the base's saved text size. The font itself is built in
            // `sliderBarTextSize_ValueChanged`.
            sliderBarTextSize.Value = TextSize;
            ShowReportLabelBox();
            SetFocus();
            Trace.WriteLine(String.Format("<Dictation> Finished Voice Recognition Form Load Event: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
        }
        /// <summary>
        /// Occurs when the form is closing. Saves the speaker and unregisters the Dragon controls.
        /// </summary>
        /// <param name="sender">The form.</param>
        /// <param name="e">Event arguments.</param>
        private void VoiceRecognitionForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Trace.WriteLine(String.Format("<Dictation> Voice Recognition Form Closing Event: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            // Closing is never cancelled here; the handler only saves the speaker and unregisters
            // the controls once.
            UnregisterDragonControls();
        }
        /// <summary>
        /// Occurs when the Sign and Save button is clicked.
        /// </summary>
        /// <param name="sender">The Sign and Save button.</param>
        /// <param name="e">Event arguments.</param>
        private void _buttonSignSave_Click(object sender, System.EventArgs e)
        {
            // The flag has to be set before Save, which reads and clears it at its start.
            _signReport = true;
            Save();
        }
        /// <summary>
        /// Occurs when the user changes the selection in the Standard Reports box.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Selection information sent about by the event.</param>
        private void comboBoxStandardReports_SelectionChangeCommitted(object sender, EventArgs e)
        {
            Trace.WriteLine(String.Format("<Dictation> Standard Reports Clicked: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            // SelectionChangeCommitted can fire with no item selected, in which case nothing is
            // inserted.
            if (comboBoxStandardReports.SelectedItem != null)
            {
                int currentSelectionStart = _dictationText.SelectionStart;
                String reportTitle = comboBoxStandardReports.SelectedItem.ToString();
                // An empty result covers both a title not found in the collection and a report
                // whose text is empty; either shows the error message.
                String reportValue = GetReportText(reportTitle);

                if (!String.IsNullOrEmpty(reportValue))
                {
                    // Paste replaces any selected text with the report text at the caret.
                    _dictationText.Paste(reportValue);

                    //After the paste is performed, the text cursor is placed at the end of the new pasted text. The 
                    //SelectionStart and SelectionLength are reset to set the cursor to after the pasted text and clear the selection.
                    _dictationText.SelectionStart = currentSelectionStart + reportValue.Length;
                    // Puts the caret right after the inserted text with nothing selected: a caret
                    // at 10 and a 25-character report leave the caret at 35.
                    _dictationText.SelectionLength = 0;
                }
                else
                {
                    MessageBox.Show(String.Format(Strings.Error_Getting_Content_for_Standard_Report_0_from_RIS, reportTitle),
                        Strings.VoiceRecognitionFormStandardReportsText);
                }
            }
        }
        /// <summary>
        /// Occurs when the Dragon Speaker has changed.
        /// </summary>
        /// <param name="sender">Dragon Engine control.</param>
        /// <param name="e">Event arguments.</param>
        private void _dragonEngineControl_SpeakerChanged(object sender, EventArgs e)
        {
            Trace.WriteLine("<Dictation> _dragonEngineControl_SpeakerChanged called: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
            // Releases the wait in SetDragonSpeaker after SpeakerTopicSelect.
            _speakerChangedEvent.Set();
        }
        /// <summary>
        /// Occurs when the Dragon Speaker is closing.
        /// </summary>
        /// <param name="sender">Dragon Engine control.</param>
        /// <param name="e">Event arguments.</param>
        private void _dragonEngineControl_SpeakerClosing(object sender, EventArgs e)
        {
            Trace.WriteLine("<Dictation> _dragonEngineControl_SpeakerClosing called: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
            // Records that the engine reported its speaker closing.
            _dragonEngineClosingEvent.Set();
        }
        /// <summary>
        /// Occurs when the Dragon Dialog closes.
        /// </summary>
        /// <param name="sender">Dragon Edit control.</param>
        /// <param name="e">Event arguments.</param>
        private void _dragonEngineControl_DialogClosed(object sender, AxDNSTools._DDgnEngineControlEvents_DialogClosedEvent e)
        {
            // Only traced; closing an engine dialog changes no state here.
            Trace.WriteLine("<Dictation> _dragonEngineControl_DialogClosed called: " + DateTime.Now.ToString("HH:mm:ss FFFF"));
        }
        #endregion


        #region Dragon Engine events
        /// <summary>
        /// Occurs when the dragon engine is in the process of playing text through the speakers.
        /// </summary>
        /// <param name="sender">The dragon engine.</param>
        /// <param name="e">What information has already been played.</param>
        private void _dragonDictEdit_PlaybackNowPlaying(object sender, AxDNSTools._DDgnDictEditEvents_PlaybackNowPlayingEvent e)
        {
            // Raised by the engine with the list of spans it is about to play; this starts the
            // highlight timeline for that list.
            Trace.WriteLine("<Dictation> Now Playing Event.");
            // Save and Sign and Save stay disabled until playback stops, so the text is not saved
            // while it is being played.
            if (buttonSave.Enabled)
            {
                buttonSave.Enabled = false;
                _buttonSignSave.Enabled = false;
            }

            lock (_dictationLock)
            {
                // The clock restarts with each new list, so elapsed time and `_totalDuration` both
                // count from this moment.
                _startTime = Environment.TickCount;
                _totalDuration = 0;
                _initialSelStart = _dictationText.SelectionStart;
                _initialSelLength = _dictationText.SelectionLength;
                Trace.WriteLine(String.Format("<Dictation> Playback Now Playing: startTime {0}, SelStart {1}, SelLength {2}", _startTime, _initialSelStart, _initialSelLength));
                // The event's items are copied into a new list, which then replaces
                // `_playbackInformation` in one assignment rather than the list being edited in
                // place.
                ArrayList tempArray = new ArrayList();
                foreach (DNSTools.IDgnNowPlayingInfo playInfo in e.playInfos)
                {
                    tempArray.Add(playInfo);
                }
                _playbackInformation = tempArray;
            }
            // The form is marked as playing even when playback was started by the engine itself
            // rather than through Play.
            CurrentProcess = ProcessInProgress.PROCESS_PLAYING;
            Trace.WriteLine(String.Format("<Dictation> Now Playing Count: {0}", _playbackInformation.Count));
        }
        /// <summary>
        /// Occurs when the dragon engine has finished playing all text.
        /// </summary>
        /// <param name="sender">The dragon engine.</param>
        /// <param name="e">What information has already been played.</param>
        private void _dragonDictEdit_PlaybackStopped(object sender, System.EventArgs e)
        {
            Trace.WriteLine("<Dictation> Playback Stopped Event.");

            // The mic is set to off at the end of playback, which also raises the mic-state event
            // that re-enables the transport buttons.
            lock (_micStateLock)
            {
                _dragonMicButton.MicState = DNSTools.DgnMicStateConstants.DGN_MIC_STATE_OFF;
            }
            CurrentProcess = ProcessInProgress.PROCESS_IDLE;
            Trace.WriteLine("<Dictation> PROCESS_IDLE.");
            // Collapses the last highlighted span to a caret at its end: a selection starting at
            // 40 with length 5 leaves the caret at 45.
            _dictationText.Select(_dictationText.SelectionStart + _dictationText.SelectionLength, 0);
            // Re-enables the buttons that Play, FastForward and Rewind disabled.
            buttonSave.Enabled = true;
            _buttonSignSave.Enabled = true;
            buttonCancel.Enabled = true;

            SetFocus();
        }
        /// <summary>
        /// Occurs when the dragon engine starts the playback.
        /// </summary>
        /// <param name="sender">The dragon engine.</param>
        /// <param name="e">What information has already been played.</param>
        private void _dragonDictEdit_PlaybackBeginning(object sender, System.EventArgs e)
        {
            Trace.WriteLine("<Dictation> Playback Beginning Event.");
        }
        /// <summary>
        /// Occurs when there is no speach present to be played back by Dragon.
        /// </summary>
        /// <param name="sender">The Dragon Edit object.</param>
        /// <param name="e">Event arguments.</param>
        private void _dragonDictEdit_PlaybackNoSpeech(object sender, AxDNSTools._DDgnDictEditEvents_PlaybackNoSpeechEvent e)
        {
            // Handles a span with no recorded audio by highlighting its text instead of playing
            // it.
            Trace.WriteLine(String.Format("<Dictation> Playback No Speech. Details: {0}", e.ToString()));
            lock (_dictationLock)
            {
                // The next playback starts after this span: start 120 with 8 characters gives 128.
                _currentEndingPosition = e.start + e.numChars;
            }
            // SelectSpecificText marshals to the UI thread if needed before changing the
            // selection.
            SelectSpecificText(e.start, e.numChars);
            // Holds the engine's event thread for half a second so the highlighted span stays
            // visible before the engine continues.
            Thread.Sleep(500);
        }
        /// <summary>
        /// Occurs when an event occurs for the Speech Recognition MicButton.
        /// </summary>
        /// <param name="sender">The microphone button.</param>
        /// <param name="e">What information has already been played.</param>
        private void _dragonMicButton_MicStateEvent(object sender, AxDNSTools._DDgnMicBtnEvents_MicStateEvent e)
        {
            // The mic can change state from a non-UI thread, so the handler re-runs itself on the
            // UI thread with the same arguments and the off-thread call returns.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => this._dragonMicButton_MicStateEvent(sender, e)));
                return;
            }
            // On and sleeping are both treated as listening: playback controls are disabled and
            // only Stop and Cancel stay usable.
            if (_dragonMicButton.MicState == DNSTools.DgnMicStateConstants.DGN_MIC_STATE_ON || _dragonMicButton.MicState == DNSTools.DgnMicStateConstants.DGN_MIC_STATE_SLEEPING)
            {
                // In restore mode, a mic that comes on while this form is hidden removes the
                // form's engine settings, so the engine listens with its own restored options and
                // modules.
                if (!this.Visible && RestoreDictationState && _dragonEnginesInitialized)
                {
                    UnInitializeDragonObjects();
                    _dragonEnginesInitialized = false;
                }

                _stopButton.Enabled = true;
                buttonCancel.Enabled = true;
                _playButton.Enabled = false;
                _rewindButton.Enabled = false;
                _fastForwardButton.Enabled = false;
                SetFocus();
            }
            else if (_dragonMicButton.MicState == DNSTools.DgnMicStateConstants.DGN_MIC_STATE_OFF)
            {
                // Mic off re-enables every transport and save button.
                _playButton.Enabled = true;
                _stopButton.Enabled = true;
                _rewindButton.Enabled = true;
                _fastForwardButton.Enabled = true;
                buttonSave.Enabled = true;
                _buttonSignSave.Enabled = true;
                buttonCancel.Enabled = true;
                SetFocus();
            }
        }
        /// <summary>
        /// Returns the process name of the current foreground window, or an empty string when there
        /// is no foreground window or the lookup fails.
        /// </summary>
        private String GetCurrentProcess()
        {
            try
            {
                IntPtr hwnd = GetForegroundWindow();
                if (hwnd == IntPtr.Zero)
                {
                    return "";
                }
                int processId;
                // Only the process id from the out parameter is used; the returned thread id is
                // ignored.
                GetWindowThreadProcessId(hwnd, out processId);
                return Process.GetProcessById(processId).ProcessName;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Unable to get current process name: {0}", exception.Message);
            }
            return "";
        }
        #endregion


        #region Event Handlers - Playback Messages
        /// <summary>
        /// Occurs when the Play Button is clicked.
        /// </summary>
        /// <param name="sender">The Play button.</param>
        /// <param name="e">What information has already been played.</param>
        private void _playButton_Click(object sender, System.EventArgs e)
        {
            // Play is a toggle; what happens depends on the mic state and CurrentProcess.
            Play();   
        }
        /// <summary>
        /// Occurs when the Stop button is clicked.
        /// </summary>
        /// <param name="sender">The Stop button.</param>
        /// <param name="e">What information has already been played.</param>
        private void _stopButton_Click(object sender, System.EventArgs e)
        {
            Stop();
        }
        /// <summary>
        /// Occurs when the Rewind button is clicked.
        /// </summary>
        /// <param name="sender">The Rewind button.</param>
        /// <param name="e">What information has already been played.</param>
        private void _rewindButton_Click(object sender, System.EventArgs e)
        {
            Rewind();
        }
        /// <summary>
        /// Occurs when the Fast Forward button is clicked.
        /// </summary>
        /// <param name="sender">The FastForward button.</param>
        /// <param name="e">What information has already been played.</param>
        private void _fastForwardButton_Click(object sender, System.EventArgs e)
        {
            FastForward();
        }
        #endregion


        #region AudioForm Methods / Members
        /// <summary>
        /// Exposes if there are any words in the dictation box.
        /// </summary>
        public bool DictationExists
        {
            get
            {
                // True for any non-empty text, including a template inserted by ShowForRecording,
                // so Cancel asks for confirmation even when nothing was dictated.
                return !string.IsNullOrEmpty(this._dictationText.Text);
            }
        }
        /// <summary>
        /// Shows the dictation form for recording.
        /// </summary>
        public virtual void ShowForRecording(string template)
        {
            Trace.WriteLine(String.Format("<Dictation> Showing Form for Recording: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            // Calls from other threads are marshaled to the UI thread through the parameterless
            // overload.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => this.ShowForRecording()));
                return;
            }
            base.ShowForRecording();
            // In restore mode the engine settings are applied each time the form is shown for
            // recording, because the mic-state handler may have removed them while it was hidden.
            if (RestoreDictationState && !_dragonEnginesInitialized)
            {
                InitializeDragonObjects();
                _dragonEnginesInitialized = true;
            }
            _dictationText.Text = template;
            // The caret goes to the end of the template so dictation continues after it: a
            // 30-character template leaves the caret at 30.
            _dictationText.SelectionStart = template.Length;
            // Clears the edit control's own record of the previous dictation so the new session
            // starts empty.
            _dragonDictEdit.ResetText();
            lock (_micStateLock)
            {
                // The mic button is hidden while playing a file, so recording mode shows it again.
                _dragonMicButton.Visible = true;
            }
            SetFocus();
            Trace.WriteLine(String.Format("<Dictation> Finished Showing Form for Recording: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
        }
        public override void ShowForRecording()
        {
            // Recording with no template starts from an empty text box.
            ShowForRecording(String.Empty);
        }
        /// <summary>
        /// Shows form for playing a recording.
        /// </summary>
        /// <param name="fileName">Name and Path of the file to play.</param>
        public override void ShowForPlaying(string fileName)
        {
            Trace.WriteLine(String.Format("<Dictation> Showing Form for Playing: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => this.ShowForPlaying(fileName)));
                return;
            }
            // The file name is stored before the base shows the form, and the session is loaded
            // last, after the form is up.
            _filenameToPlay = fileName;
            lock (_micStateLock)
            {
                // Playing a saved session is playback only, so the mic button is hidden.
                _dragonMicButton.Visible = false;
            }
            base.ShowForPlaying(fileName);
            LoadFileToPlay();
        }
        protected override void OnAudioFormFinished(AudioFormFinishedEventArgs args)
        {
            // No behaviour beyond the base class.
            base.OnAudioFormFinished(args);
        }
        /// <summary>
        /// Sends a command using the keyEventArgs from the Audio Form.
        /// </summary>
        /// <param name="args">KeyEventArgs.</param>
        public override void ProcessCommand(KeyEventArgs args)
        {
            // Changing the thread
            if (InvokeRequired)
            {
                // Synchronous marshal to the UI thread; the caller sees `Handled` as set there.
                Invoke(new ProcessCommandHandler(ProcessCommand), args);
                return;
            }
            args.Handled = false;
            // Commands are ignored while the form is hidden, with `Handled` left false.
            if (!Visible)
            {
                return;
            }
            // All three modifiers must be held together and no others; Ctrl+Shift alone does not
            // match.
            if (ModifierKeys == (Keys.Alt | Keys.Shift | Keys.Control))
            {
                // Strips the modifier bits so only the key remains: Ctrl+Alt+Shift+P becomes
                // `Keys.P`.
                var keyCommand = (args.KeyData & ~(Keys.Shift | Keys.Control | Keys.Alt));
                if (keyCommand == Keys.Return || keyCommand == Keys.R || keyCommand == Keys.P || keyCommand == Keys.W ||
                    keyCommand == Keys.F || keyCommand == Keys.S)
                {
                    args.Handled = true;
                    // The command runs asynchronously on a thread-pool thread so key handling
                    // returns at once; ProcessCommandAsync then hops back to the UI thread.
                    new ProcessCommandDelegate(ProcessCommandAsync).BeginInvoke(keyCommand, null, null);
                }
            }
        }
        /// <summary>
        /// Delegate used both to start ProcessCommandAsync on the thread pool and to marshal it
        /// back to the UI thread.
        /// </summary>
        private delegate void ProcessCommandDelegate(Keys keyCommand);
        /// <summary>
        /// Executes the command for the given key.
        /// </summary>
        /// <param name="keyCommand">The key of the command.</param>
        private void ProcessCommandAsync(Keys keyCommand)
        {
            // Changing the thread
            if (InvokeRequired)
            {
                // Blocks the pool thread until the command has run on the UI thread.
                Invoke(new ProcessCommandDelegate(ProcessCommandAsync), keyCommand);
                return;
            }
            switch (keyCommand)
            {
                case Keys.Return:
                    // Each command except S is gated by the base's
                    // IsAcceptableMessageTimeDifference with its own letter; Return passes "S", so
                    // it shares a gate letter with Save.
                    if (IsAcceptableMessageTimeDifference("S"))
                    {
                        Trace.WriteLine("<Dictation> Dragon: Calling Save");
                        Save();
                    }
                    break;
                case Keys.F:
                    if (IsAcceptableMessageTimeDifference("F"))
                    {
                        Trace.WriteLine("<Dictation> Dragon: Calling FastForward");
                        FastForward();
                    }
                    break;
                case Keys.R:
                    if (IsAcceptableMessageTimeDifference("R"))
                    {
                        Trace.WriteLine("<Dictation> Dragon: Calling Record");
                        Record();
                    }
                    break;
                case Keys.P:
                    if (IsAcceptableMessageTimeDifference("P"))
                    {
                        Trace.WriteLine("<Dictation> Dragon: Calling Play");
                        Play();
                    }
                    break;
                case Keys.W:
                    if (IsAcceptableMessageTimeDifference("W"))
                    {
                        Trace.WriteLine("<Dictation> Dragon: Calling Rewind");
                        Rewind();
                    }
                    break;
                case Keys.S:
                    // Sign and Save skips the time-difference gate and sets the signing flag that
                    // Save consumes.
                    _signReport = true;
                    Trace.WriteLine("<Dictation> Dragon: Calling Save");
                    Save();
                    break;
            }
        }
        public override void UpdateForm()
        {
            // Runs the base update, then refreshes the error label and report list, and forces an
            // immediate repaint with Update.
            base.UpdateForm();
            ShowErrorMessage();
            ShowReportLabelBox();
            Update();
        }
        /// <summary>
        /// Cancels a recording, playback or review.
        /// </summary>
        public override void Cancel()
        {
            // Confirmation is asked only when the text box has content. Any answer other than Yes
            // returns before anything changes.
            if (DictationExists)
            {
                if (MessageBox.Show(Strings.AudioFormCancelDictationAreYouSure,
                   Strings.AudioFormCancelDictationCaption, System.Windows.Forms.MessageBoxButtons.YesNo) !=
                   System.Windows.Forms.DialogResult.Yes)
                    return;
            }
            // The base cancel runs before the finishing event and before the finishing veto below
            // can stop it.
            base.Cancel();
            bool error = false;
            var stateEvent = new AudioFormFinishingEventArgs(FinishActionTypes.Cancel);
            // Listeners can veto by setting Cancel, in which case no finished event is raised
            // either.
            OnAudioFormFinishing(stateEvent);
            if (stateEvent.Cancel)
                return;
            try
            {
                // Stops recording and playback before hiding, so the engine is idle when the form
                // is reset.
                Stop();
                CurrentProcess = ProcessInProgress.PROCESS_IDLE;
                Trace.WriteLine("<Dictation> PROCESS_IDLE");

                Trace.WriteLine(String.Format("<Dictation> Hiding Voice Rec Form: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                Hide();


                // ResetForm logs its own failures and does not throw.
                ResetForm();
                return;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(String.Format("There was a problem canceling dictation. Details: {0}", ExceptionMessages(ex)));
                error = true;
                return;
            }
            finally
            {
                // Raised exactly once for any cancel that got past the veto. `Canceled` is true
                // only when stopping or hiding threw.
                var saveEvent = new AudioFormFinishedEventArgs(FinishActionTypes.Cancel) { Canceled = error };
                OnAudioFormFinished(saveEvent);
            }
        }

        /// <summary>
        /// Keeps the Return key from being processed as a dialog key.
        /// </summary>
        /// <param name="keyData"> </param>
        /// <returns></returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Returning false keeps Return from being handled as a dialog key, such as an accept
            // button, so it reaches the multiline text box as a newline.
            if (keyData == Keys.Return)
            {
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }
        /// <summary>
        /// Plays back the current text.
        /// </summary>
        public override void Play()
        {
            Trace.WriteLine(String.Format("<Dictation> Play called: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            // While recording, Play only stops the microphone and does not start playback.
            if (_dragonMicButton.MicState == DNSTools.DgnMicStateConstants.DGN_MIC_STATE_ON)
            {
                Trace.WriteLine(String.Format("<Dictation> Stop recording: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                lock (_micStateLock)
                {
                    _dragonMicButton.MicState = DNSTools.DgnMicStateConstants.DGN_MIC_STATE_OFF;
                }
                CurrentProcess = ProcessInProgress.PROCESS_IDLE;
                Trace.WriteLine("<Dictation> PROCESS_IDLE");
            }
            else if (CurrentProcess == ProcessInProgress.PROCESS_PLAYING)
            {
                Stop();
            }
            else
            {
                // Stop first clears any previous playback and leaves `_playbackEndEvent` set,
                // which the Reset below undoes.
                Stop();
                CurrentProcess = ProcessInProgress.PROCESS_PLAYING;
                Trace.WriteLine("<Dictation> PROCESS_PLAYING");
                buttonSave.Enabled = false;
                _buttonSignSave.Enabled = false;
                buttonCancel.Enabled = true;
                lock (_micStateLock)
                {
                    // The mic is disabled during playback so recording cannot start at the same
                    // time.
                    _dragonMicButton.MicState = DNSTools.DgnMicStateConstants.DGN_MIC_STATE_DISABLED;
                }
                _dictationText.Focus();
                lock (_dictationLock)
                {
                    _startTime = Environment.TickCount;
                    // Playback starts at the caret, or at the beginning when the caret is at the
                    // end of the text: with 200 characters, a caret at 200 starts at 0 and a caret
                    // at 50 starts at 50.
                    _currentEndingPosition = (_dictationText.SelectionStart == _dictationText.TextLength)
                                                 ? 0
                                                 : _dictationText.SelectionStart;
                }
                lock (_dictEditLock)
                {
                    // The range ends at the last character index. Word-data mode makes the engine
                    // report the spans it plays through PlaybackNowPlaying.
                    _dragonDictEdit.PlaybackEx(_currentEndingPosition,
                        _dictationText.Text.Length - 1,
                                                    (int)(DNSTools.DgnPlaybackConstants.DGN_PLAYBACK_RICHEDIT_WORDDATA));
                }

                // The highlight thread polls until Stop sets `_playbackEndEvent`.
                Thread tick = new Thread(PlayTickCounter);
                // The AutoResetEvent was left signaled by the Stop call above. Without this reset
                // the new thread's first wait would succeed and it would exit at once.
                _playbackEndEvent.Reset();
                tick.Start();
            }
        }
        /// <summary>
        /// Stops the playback and records.
        /// </summary>
        public void Stop()
        {
            // Stops both recording and playback. Any exception is only traced, so callers such as
            // Play and Cancel carry on.
            try
            {
                Trace.WriteLine(String.Format("<Dictation> Stop called: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                lock (_micStateLock)
                {
                    _dragonMicButton.MicState = DNSTools.DgnMicStateConstants.DGN_MIC_STATE_OFF;
                }
                buttonSave.Enabled = true;
                _buttonSignSave.Enabled = true;
                buttonCancel.Enabled = true;
                // Ends the PlayTickCounter thread at its next 50 ms poll.
                _playbackEndEvent.Set();
                lock (_dictEditLock)
                {
                    _dragonDictEdit.PlaybackStop();
                }
                CurrentProcess = ProcessInProgress.PROCESS_IDLE;
                Trace.WriteLine("<Dictation> PROCESS_IDLE");
            }
            catch (System.Exception er)
            {
                Trace.WriteLine(String.Format("<Dictation> Error executing the stop. Details: {0}", er.ToString()));
            }
        }
        /// <summary>
        /// Fast Forwards the playback.
        /// </summary>
        public override void FastForward()
        {
            Trace.WriteLine(String.Format("<Dictation> FastForward called: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            // Skipping ahead disables the mic and every save and cancel button. The
            // end-of-playback handler or the mic-off event enables them again.
            lock (_micStateLock)
            {
                _dragonMicButton.MicState = DNSTools.DgnMicStateConstants.DGN_MIC_STATE_DISABLED;
            }
            buttonSave.Enabled = false;
            _buttonSignSave.Enabled = false;
            buttonCancel.Enabled = false;
            // The state change and the skip share the edit-control lock with Play, Stop, Rewind
            // and the snapshot save.
            lock (_dictEditLock)
            {
                CurrentProcess = ProcessInProgress.PROCESS_PLAYING;
                Trace.WriteLine("<Dictation> PROCESS_PLAYING");
                // No highlight thread is started here; only Play starts one.
                _dragonDictEdit.PlaybackSkipAhead();
            }
        }
        /// <summary>
        /// Rewinds the playback.
        /// </summary>
        public override void Rewind()
        {
            Trace.WriteLine(String.Format("<Dictation> Rewind called: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            // Same button handling as FastForward.
            lock (_micStateLock)
            {
                _dragonMicButton.MicState = DNSTools.DgnMicStateConstants.DGN_MIC_STATE_DISABLED;
            }
            buttonSave.Enabled = false;
            _buttonSignSave.Enabled = false;
            buttonCancel.Enabled = false;
            lock (_dictEditLock)
            {
                CurrentProcess = ProcessInProgress.PROCESS_PLAYING;
                Trace.WriteLine("<Dictation> PROCESS_PLAYING");
                try
                {
                    // Exceptions from the skip are caught and traced, unlike FastForward, so
                    // Rewind never throws to its caller.
                    _dragonDictEdit.PlaybackSkipBack();
                }
                catch (Exception)
                {
                    Trace.WriteLine("<Dictation> Dragon COM Exception - Rewind");
                }
            }
        }
        /// <summary>
        /// Starts recording.
        /// </summary>
        public override void Record()
        {
            Trace.WriteLine(String.Format("<Dictation> Record called: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            // Recording is refused while a speaker is being created, with no message.
            if (!_showReportSigner)
            {
                lock (_micStateLock)
                {
                    try
                    {
                        // If turning the mic on throws, the warning is shown and CurrentProcess
                        // keeps its previous value, because the assignment below is skipped.
                        _dragonMicButton.MicState = DNSTools.DgnMicStateConstants.DGN_MIC_STATE_ON;
                        CurrentProcess = ProcessInProgress.PROCESS_TRANSCRIBING;
                        Trace.WriteLine("<Dictation> PROCESS_TRANSCRIBING");
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show(ex.Message, Strings.R_VoiceRecognitionForm0004,
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }
        /// <summary>
        /// Closes form and saves the dictation as a recording. 
        /// </summary>
        public override void Save()
        {
            Trace.WriteLine(String.Format("<Dictation> Save called: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            string fileName = string.Empty;
            string recordingPath = string.Empty;
            string idxPath = string.Empty;
            string wavPath = string.Empty;
            string mp3Path = string.Empty;
            // Copy and clear come first, so a save vetoed below does not leave the signing request
            // in place.
            bool shouldSign = _signReport;
            _signReport = false;
            ManualResetEvent progress = new ManualResetEvent(false);
            bool canceled = false;
            bool error = false;
            var stateEvent = new AudioFormFinishingEventArgs(FinishActionTypes.Save);
            Trace.WriteLine(String.Format("<Dictation> Raising OnAudioFormFinishing event: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            // A veto returns before any other event, so listeners receive no saving, saved or
            // finished event.
            OnAudioFormFinishing(stateEvent);
            Trace.WriteLine(String.Format("<Dictation> OnAudioFormFinishing event raised: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            if (stateEvent.Cancel)
                return;
            try
            {
                // Recording stops before the text is read, so text the engine inserts later is not
                // part of this save.
                _dragonMicButton.MicState = DNSTools.DgnMicStateConstants.DGN_MIC_STATE_OFF;
                // Each tab becomes four non-breaking-space entities: "a\tb" becomes
                // "a&nbsp;&nbsp;&nbsp;&nbsp;b".
                string currentDictation = _dictationText.Text.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");
                // The file extension and format chosen below are read from this event after
                // OnAudioSaving has run.
                var savingEvent = new AudioSavingEventArgs("AUTOTEXT");
                Trace.WriteLine(String.Format("<Dictation> Raising OnAudioSaving event: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                OnAudioSaving(savingEvent);
                Trace.WriteLine(String.Format("<Dictation> OnAudioSaving event raised: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                // Cancelling here skips the saved event but still reaches the outer `finally`,
                // which raises the finished event with `Canceled` true.
                if (savingEvent.Cancel)
                {
                    canceled = true;
                    return;
                }

                try
                {
                    CurrentProcess = ProcessInProgress.PROCESS_SAVING;
                    Trace.WriteLine("<Dictation> PROCESS_SAVING");
                    // Show Progress
                    RecognitionSavingProgress saveProgress = new RecognitionSavingProgress(this.ShowRecognitionSavingProgress);
                    // The saving notification runs on a thread-pool thread until `progress` is
                    // set, on success or on error.
                    saveProgress.BeginInvoke(progress, null, null);
                    // Save the main file.
                    string extension = ".nrd";
                    // TEXT produces a .txt file and any other format a .nrd file. CreateAudioFile
                    // writes only for AUTOTEXT and TEXT, so other formats leave no file at the
                    // main path.
                    if (savingEvent.RequestedFormat.Equals("TEXT", StringComparison.InvariantCultureIgnoreCase))
                    {
                        extension = ".txt";
                    }
                    // All four temporary files share one random stem in the Dictations folder
                    // under `Settings.LocalUserFolder`.
                    fileName = Convert.ToString(random.Next());
                    recordingPath = Path.Combine(_voiceRecognitionLocalFolder, fileName + extension);
                    idxPath = Path.Combine(_voiceRecognitionLocalFolder, fileName + ".idx");
                    wavPath = Path.Combine(_voiceRecognitionLocalFolder, fileName + ".wav");
                    mp3Path = Path.Combine(_voiceRecognitionLocalFolder, fileName + ".mp3");
                    Trace.WriteLine(String.Format(
                        "<Dictation> Paths Setup: main path '{0}', idxPath '{1}', wavPath '{2}', mp3Path '{3}' : {4}",
                        recordingPath, idxPath, wavPath, mp3Path, DateTime.Now.ToString("HH:mm:ss FFFF")));

                    // The folder is created on first save.
                    if (!Directory.Exists(_voiceRecognitionLocalFolder))
                    {
                        Directory.CreateDirectory(_voiceRecognitionLocalFolder);
                    }

                    CreateAudioFile(savingEvent, recordingPath, idxPath,
                       wavPath, mp3Path, currentDictation, shouldSign);

                    // Closes the saving notification before the saved event is raised.
                    progress.Set();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(String.Format("<Dictation> Error saving dictation. Details: {0}", ex.ToString()));
                    error = true;
                    progress.Set();

                    // After the error message, returning still runs the inner `finally` (saved
                    // event and cleanup) and then the outer `finally` (finished event).
                    MessageBox.Show(String.Format(Strings.R_VoiceRecognitionForm0032, ExceptionMessages(ex)));
                    return;
                }
                finally
                {
                    // Raised with the main file path while the files still exist. Listeners have
                    // to use the file during this event, because the four temporary files are
                    // deleted right after it.
                    var saveEvent = new AudioSavedEventArgs(savingEvent, recordingPath) { Canceled = error };
                    Trace.WriteLine(String.Format("<Dictation> Raising OnAudioSaved event: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                    OnAudioSaved(saveEvent);
                    Trace.WriteLine(String.Format("<Dictation> OnAudioSaved event raised: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                    CurrentProcess = ProcessInProgress.PROCESS_IDLE;
                    Trace.WriteLine("<Dictation> PROCESS_IDLE");
                    try
                    {
                        // Cleans up the main, index, wave and MP3 files whichever of them were
                        // created. A delete failure is only traced.
                        if (File.Exists(recordingPath))
                        {
                            File.Delete(recordingPath);
                        }
                        if (File.Exists(idxPath))
                        {
                            File.Delete(idxPath);
                        }
                        if (File.Exists(wavPath))
                        {
                            File.Delete(wavPath);
                        }
                        if (File.Exists(mp3Path))
                        {
                            File.Delete(mp3Path);
                        }
                    }
                    catch (Exception save)
                    {
                        Trace.WriteLine(String.Format("<Dictation> Error deleting files in Save() method. {0}", save.Message.ToString()));
                    }
                    // An error counts as cancelled, so the finished event reports it and the form
                    // is not hidden.
                    if (error)
                    {
                        canceled = true;
                    }
                }
                // Only a save that neither failed nor was cancelled hides the form and clears it
                // for the next dictation.
                if (!canceled)
                {
                    Trace.WriteLine(String.Format("<Dictation> Hiding Voice Rec Form: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                    Hide();
                    ResetForm();
                }
                return;
            }
            catch (System.Exception ex)
            {
                canceled = true;
                // Catches failures outside the inner save, such as from the mic change,
                // OnAudioSaving, or hiding and resetting the form, and reports them as a cancelled
                // finish.
                MessageBox.Show(String.Format("There was a problem closing dictation. Details: {0}", ExceptionMessages(ex))); return;
            }
            finally
            {
                // Raised once for every save that got past the finishing veto, whether it
                // succeeded, was cancelled or failed.
                var saveEvent = new AudioFormFinishedEventArgs(FinishActionTypes.Save) { Canceled = canceled };
                Trace.WriteLine(String.Format("<Dictation> Raising OnAudioFormFinished event: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                OnAudioFormFinished(saveEvent);
                Trace.WriteLine(String.Format("<Dictation> OnAudioFormFinished event raised: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            }
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Creates the audio file and saves it at the location specified.
        /// </summary>
        /// <param name="savingEvent">Event saving argument to know where to save filenames.</param>
        /// <param name="finalPath">The path at which the main file will end up being saved.</param>
        /// <param name="idxPath">The path at which the IDX file will end up being saved.</param>
        /// <param name="wavPath">The path at which the WAV file will end up being saved.</param>
        /// <param name="mp3Path">The path at which the MP3 file will end up being saved.</param>
        /// <param name="dictation">Dictated text.</param>
        /// <param name="shouldSign">True if the document should be signed upon save; False otherwise.</param>
        private void CreateAudioFile(AudioSavingEventArgs savingEvent, string finalPath, string idxPath,
            string wavPath, string mp3Path, string dictation, bool shouldSign)
        {
            try
            {
                // The AUTOTEXT path keeps the audio. The edit control writes an index and a wave
                // file, the wave is compressed to MP3, and the MP3 bytes go into the report with
                // the text and the index path.
                if (savingEvent.RequestedFormat.Equals("AUTOTEXT", StringComparison.InvariantCultureIgnoreCase))
                {
                    Trace.WriteLine(String.Format("<Dictation> Calling Dragon SnapshotSave: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                    lock (_dictEditLock)
                    {
                        // Held under the edit-control lock so a playback command cannot use the
                        // control during the snapshot.
                        _dragonDictEdit.SnapshotSave(idxPath, wavPath);
                    }
                    Trace.WriteLine(String.Format("<Dictation> Finished Dragon SnapshotSave: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));

                    Trace.WriteLine(String.Format("<Dictation> Starting audio compression: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                    AudioCompressor compressor = new AudioCompressor();
                    // Compression settings come from the base form's CompressionParams.
                    compressor.CompressionParams = CompressionParams;
                    compressor.Compress(wavPath, mp3Path);
                    Trace.WriteLine(String.Format("<Dictation> Finished compressing audio: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));

                    byte[] audio = null;
                    using (FileStream fstream = File.OpenRead(mp3Path))
                    {
                        // The whole MP3 is read into one buffer sized from the file length.
                        audio = new byte[fstream.Length];
                        fstream.Read(audio, 0, (int)fstream.Length);
                    }
                    Trace.WriteLine(String.Format("<Dictation> Audio file has been read into buffer: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));


                    // The report holds the index file's path rather than its contents, and the
                    // index file is deleted once Save's saved event returns.
                    CustomReport report = new CustomReport(savingEvent.RequestedFormat, audio, dictation, idxPath);
                    Trace.WriteLine(String.Format("<Dictation> Setting shouldSign on custom report to {0}.", shouldSign.ToString()));
                    report.signReport = shouldSign;
                    Trace.WriteLine(String.Format("<Dictation> Custom Report object created: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));

                    // Write file to hard disk.
                    using (Stream writeStream = new FileStream(finalPath, FileMode.Create))
                    {
                        // The report is written as XML to the main path with an XmlSerializer
                        // built for its runtime type.
                        XmlSerializer serializer = new XmlSerializer(report.GetType());
                        serializer.Serialize(writeStream, report);
                    }
                    Trace.WriteLine(String.Format("<Dictation> Custom Report serialized to hard disk: {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                }
                else if (savingEvent.RequestedFormat.Equals("TEXT", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The TEXT path writes only the converted dictation text, with no audio.
                    using (StreamWriter outfile = File.CreateText(finalPath))
                    {
                        outfile.Write(dictation);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format(
                    "<Dictation> Exception occurred in Save(...) method. Rethrowing. Details: {0}", ex.ToString()));
                // Logged here and rethrown to Save, whose inner catch shows the message and marks
                // the save as failed.
                throw ex;
            }
        }
        /// <summary>
        /// The two progress delegates let the notification methods be started on the thread pool
        /// with BeginInvoke.
        /// </summary>
        private delegate void RecognitionSavingProgress(ManualResetEvent voiceRecognitionSavingEvent);
        private delegate void SavingUserProfileProgress(ManualResetEvent voiceRecognitionSavingEvent);
        /// <summary>
        /// Creates the MediaJobProgress form with the progress argument.
        /// </summary>
        /// <param name="voiceRecognitionSavingEvent">Contains event information about how far the form is in the wait process.</param>
        private void ShowRecognitionSavingProgress(ManualResetEvent voiceRecognitionSavingEvent)
        {
            // Runs on a pool thread. ShowDialog blocks it while NotifyForm, given the caller's
            // event, shows the saving message.
            try
            {
                NotifyForm message = new NotifyForm(voiceRecognitionSavingEvent);
                message.LabelText = Strings.R_VoiceRecognitionForm0030;
                // Places the notification at the bottom-right corner of the primary screen's
                // working area: a 1920x1040 area and a 300x100 form give (1620, 940).
                message.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - message.Width, Screen.PrimaryScreen.WorkingArea.Height - message.Height);
                message.ShowDialog();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("<Dictation> Error Showing Saving Progress. Details: {0}", ex.ToString()));
            }
        }
        /// <summary>
        /// Shows or hides the error message label.
        /// </summary>
        private void ShowErrorMessage()
        {
            // ProblemExists and ErrorMessage come from the base form. A reported problem with an
            // empty message is cleared and the label hidden.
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
        /// <summary>
        /// Shows the standard reports box when standard reports are available.
        /// </summary>
        private void ShowReportLabelBox()
        {
            // The label and combo are shown only when reports exist. An empty collection hides
            // them and clears the items.
            if (ReportCollection.Count > 0)
            {
                label3.Visible = true;
                comboBoxStandardReports.Visible = true;
                // Titles are added only when the item count differs from the collection count, so
                // repeated activations do not keep adding them.
                if (ReportCollection.Count != comboBoxStandardReports.Items.Count)
                {
                    foreach (StandardDiagnosticReport report in ReportCollection)
                    {
                        comboBoxStandardReports.Items.Add(report.Title);
                    }
                }
            }
            else
            {
                label3.Visible = false;
                comboBoxStandardReports.Visible = false;
                comboBoxStandardReports.Items.Clear();
            }
        }
        /// <summary>
        /// Sets the focus to the dictation text box.
        /// </summary>
        private void SetFocus()
        {
            try
            {
                // Focus failures, for example while the form is being hidden or disposed, are only
                // traced.
                _dictationText.Focus();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("<Dictation> Exception SetFocus(). " + ex.ToString());
            }
        }
        /// <summary>
        /// Clears the dictation and resets the form for the next use.
        /// </summary>
        private void ResetForm()
        {
            try
            {
                // Clearing the text also raises TextChanged, which sends the next playback back to
                // the start.
                _dictationText.Text = string.Empty;
                _dragonDictEdit.ResetText();
                _signReport = false;
                // The combo is refilled by ShowReportLabelBox on the next activation or update.
                comboBoxStandardReports.Items.Clear();
                // Resets the result that the Sign and Save button's OK DialogResult may have set,
                // so the reused form starts with no result.
                DialogResult = System.Windows.Forms.DialogResult.None;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("<Dictation> Error resetting voice recognition form. Details: {0}", ex.ToString()));
            }
        }
        /// <summary>
        /// Loads the session file that should be played.
        /// </summary>
        private void LoadFileToPlay()
        {
            // Nothing to load when no file was given.
            if (_filenameToPlay == null)
            {
                return;
            }
            if (File.Exists(_filenameToPlay))
            {
                try
                {
                    // Flags passed unchanged to SessionLoad.
                    int loadFlags = 5;
                    _dragonDictEdit.SessionLoad(_filenameToPlay, loadFlags);
                }
                catch (Exception ex)
                {
                    // Load failures are shown to the user and not rethrown, so the form stays open
                    // with no session loaded.
                    MessageBox.Show(String.Format(Strings.R_VoiceRecognitionForm0028, ExceptionMessages(ex)));
                }
            }
            else
            {
                MessageBox.Show(String.Format(Strings.R_VoiceRecognitionForm0029, _filenameToPlay));
            }
        }
        /// <summary>
        /// Delegate used to marshal SelectSpecificText to the UI thread.
        /// </summary>
        private delegate void SelectTextHandler(int start, int length);
        /// <summary>
        /// Selects the given range of the dictation text.
        /// </summary>
        /// <param name="start">Start of the selection.</param>
        /// <param name="length">Length of the selection.</param>
        private void SelectSpecificText(int start, int length)
        {
            // Called from the highlight thread and from engine events, so it marshals
            // synchronously and returns only after the selection is set.
            if (InvokeRequired)
            {
                Invoke(new SelectTextHandler(SelectSpecificText), start, length);
                return;
            }
            _dictationText.SelectionStart = start;
            _dictationText.SelectionLength = length;
        }
        /// <summary>
        /// Highlights the text currently being played until the playback ends.
        /// </summary>
        private void PlayTickCounter()
        {
            // Polls every 50 ms until Stop sets the event. Per poll, at most one entry is retired
            // once elapsed time passes its end, and the current entry's text is highlighted.
            while (!_playbackEndEvent.WaitOne(TimeSpan.FromMilliseconds(50.0), false))
            {
                long elapsed = Environment.TickCount - _startTime;
                if (_playbackInformation.Count != 0)
                {
                    DNSTools.IDgnNowPlayingInfo playInfo = (DNSTools.IDgnNowPlayingInfo)_playbackInformation[0];
                    // With durations 300 and 200: from 0 to 299 ms the first span stays
                    // highlighted; at 320, 320 >= 0+300, so the total becomes 300 and the second
                    // span is highlighted; at 520, 520 >= 500 retires it and the list is empty.
                    if (elapsed >= _totalDuration + playInfo.Duration)
                    {
                        _totalDuration += playInfo.Duration;
                        _playbackInformation.RemoveAt(0);
                        if (_playbackInformation.Count == 0)
                        {
                            // Once the list is empty the last highlight is left as is and the
                            // thread keeps polling until the end event.
                            continue;
                        }
                        playInfo = (DNSTools.IDgnNowPlayingInfo)_playbackInformation[0];
                    }
                    SelectSpecificText(playInfo.Start, playInfo.NumChars);
                }
            }
        }
        /// <summary>
        /// Same pattern as ShowRecognitionSavingProgress, with the saving-user-profile text, used
        /// while the speaker is saved at close.
        /// </summary>
        private void ShowSavingUserProfileProgress(ManualResetEvent voiceRecognitionSavingEvent)
        {
            try
            {
                NotifyForm message = new NotifyForm(voiceRecognitionSavingEvent);
                message.LabelText = Strings.SavingUserProfileText;
                message.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - message.Width, Screen.PrimaryScreen.WorkingArea.Height - message.Height);
                message.ShowDialog();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("<Dictation> Error Showing Saving User Profile Progress. Details: {0}", ex.ToString()));
            }
        }
        private delegate void VoiceRecognitionFormLoadEvent(ManualResetEvent voiceRecognitionFormLoadEvent);
        /// <summary>
        /// Splash shown on a pool thread while Load registers the controls; it closes through the
        /// event Load sets in `finally`.
        /// </summary>
        private void DisplaySplashScreen(ManualResetEvent voiceRecognitionFormLoadEvent)
        {
            try
            {
                NotifyForm message = new NotifyForm(voiceRecognitionFormLoadEvent);
                message.LabelText = Strings.LoadingSpeechRecognitionText;
                message.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - message.Width, Screen.PrimaryScreen.WorkingArea.Height - message.Height);
                message.ShowDialog();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("<Dictation> Error showing splash screen. {0}", ex.ToString()));
            }
        }
        /// <summary>
        /// Retrieves the reports from the chosen reports combo box option.
        /// </summary>
        /// <param name="reportTitle">The string of the chosen combo box option.</param>
        /// <returns>String containing the retrieved report's text.</returns>
        private String GetReportText(String reportTitle)
        {
            // Returns the text of the first report whose title matches exactly, case-sensitive, or
            // an empty string when none matches.
            foreach (StandardDiagnosticReport report in _reportCollection)
            {
                if (reportTitle == report.Title)
                {
                    return report.ReportText;
                }
            }
            return String.Empty;
        }
        /// <summary>
        /// Displays the message given to the user.
        /// </summary>
        /// <param name="message">Message to show the user via a dialog box.</param>
        private delegate void ShowDialogBoxMessage(String message);
        /// <summary>
        /// Posts the message to the UI thread without waiting, then shows it as an error box owned
        /// by this form.
        /// </summary>
        private void ShowDialogBoxMessageDelegate(String message)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ShowDialogBoxMessage(ShowDialogBoxMessageDelegate), message);
                return;
            }
            MessageBox.Show(this, String.Format(Strings.R_VoiceRecognitionForm0033, message),
                Strings.R_VoiceRecognitionForm0034, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #region Font Commands
        private void sliderBarTextSize_ValueChanged(object sender, System.EventArgs e)
        {
            // Each slider change builds a new font from the mapped size and reports the slider
            // value (1 to 13) to other colleagues through the mediator.
            float fontsize = CreateFontSize();
            _dictationText.Font = new Font("Microsoft Sans Serif", fontsize, FontStyle.Regular);

            MultiMediaMediator.Instance.NotifyColleagues(MultiMediaMessages.FontSizeChanged, this.sliderBarTextSize.Value);
        }

        private float CreateFontSize()
        {
            // Slider 1 to 9 maps to 8 through 24 points in steps of 2, then 10 to 13 map to 36,
            // 48, 64 and 72. Any other value keeps the 12-point default.
            float fontsize = 12f;
            switch (sliderBarTextSize.Value)
            {
                case 1:
                    fontsize = 8f;
                    break;
                case 2:
                    fontsize = 10f;
                    break;
                case 3:
                    fontsize = 12f;
                    break;
                case 4:
                    fontsize = 14f;
                    break;
                case 5:
                    fontsize = 16f;
                    break;
                case 6:
                    fontsize = 18f;
                    break;
                case 7:
                    fontsize = 20f;
                    break;
                case 8:
                    fontsize = 22f;
                    break;
                case 9:
                    fontsize = 24f;
                    break;
                case 10:
                    fontsize = 36f;
                    break;
                case 11:
                    fontsize = 48f;
                    break;
                case 12:
                    fontsize = 64f;
                    break;
                case 13:
                    fontsize = 72f;
                    break;
            }
            return fontsize;
        }
        #endregion
#endregion

        protected override void labelErrorMessageClicked(object sender, EventArgs e)
        {
            // Clicking the error label only raises the base form's error-clicked notification.
            OnErrorMessageClicked();
        }
    }
}
