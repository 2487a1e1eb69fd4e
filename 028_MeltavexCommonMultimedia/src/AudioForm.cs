using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;

using Meltavex.Integration.RIS;

namespace Meltavex.Common.Multimedia
{

   /// <summary>
   /// Form for recording and playback of Audio/Voice dictation.
   /// </summary>
   public class AudioForm : Form
   {
      #region Member data
      //*************************************************************************
      // Member Data
      //*************************************************************************
      
      protected double _previousMessageRequestTime = 0;
      /// <summary>
      /// Together with the time field above, this is the state used by
      /// IsAcceptableMessageTimeDifference to drop repeated commands. ACCEPTED_DIFFERENCE is
      /// measured in seconds.
      /// </summary>
      protected string _previousMessageType = null;
      protected const double ACCEPTED_DIFFERENCE = 0.5;

      protected object _context;
      protected string _contextDisplay;
      /// <summary>
      /// Kept in step by the ErrorMessage setter. It can also be set on its own through
      /// ProblemExists.
      /// </summary>
      private bool _problemExists = false;
      private string _errorMessage = String.Empty;
      private bool _restoreDictationState = false;
      private bool _isActive = false;
      private string _compressionParams = String.Empty;
      private int _textSize = 3;
      private int _dictationsPending = 0;
      protected List<StandardDiagnosticReport> _reportCollection = new List<StandardDiagnosticReport>();
      protected int _standardReportsAvailable = 0;

      private System.ComponentModel.IContainer components = null;
      protected System.Windows.Forms.Button buttonSave;
      protected System.Windows.Forms.Button buttonCancel;
      public System.Windows.Forms.StatusStrip statusStrip;
      protected System.Windows.Forms.ToolStripStatusLabel labelErrorMessage;
      protected System.Windows.Forms.ToolStripStatusLabel _dictationsPendingStatusLabel;
      protected System.Windows.Forms.TextBox labelContext;
      #endregion

      #region Constructors
      /// <summary>
      /// A base dialog for recording and playback. The command methods are empty hooks for derived
      /// forms to implement.
      /// </summary>
      public AudioForm()
      {
         InitializeComponent();

         // Set the quick dictation defaults for positioning of status messages.
         labelErrorMessage.Alignment = ToolStripItemAlignment.Left;
         // The error label springs on the left and the pending count stays on the right, so both
         // remain visible.
         _dictationsPendingStatusLabel.Alignment = ToolStripItemAlignment.Right;
      }
      #endregion

      #region Dispose
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing )
         {
            if (components != null)
            {
               components.Dispose();
            }
         }

         base.Dispose(disposing);
      }
      #endregion

      #region Windows Forms Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AudioForm));
         this.buttonSave = new System.Windows.Forms.Button();
         this.buttonCancel = new System.Windows.Forms.Button();
         this.labelContext = new System.Windows.Forms.TextBox();
         this.statusStrip = new System.Windows.Forms.StatusStrip();
         this.labelErrorMessage = new System.Windows.Forms.ToolStripStatusLabel();
         this._dictationsPendingStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
         this.statusStrip.SuspendLayout();
         this.SuspendLayout();
         //
         // buttonSave
         //
         resources.ApplyResources(this.buttonSave, "buttonSave");
         this.buttonSave.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.buttonSave.Name = "buttonSave";
         this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
         //
         // buttonCancel
         //
         resources.ApplyResources(this.buttonCancel, "buttonCancel");
         this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.buttonCancel.Name = "buttonCancel";
         this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
         //
         // labelContext
         //
         this.labelContext.AcceptsReturn = true;
         resources.ApplyResources(this.labelContext, "labelContext");
         this.labelContext.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.labelContext.Name = "labelContext";
         this.labelContext.ReadOnly = true;
         this.labelContext.TabStop = false;
         //
         // statusStrip
         //
         this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.labelErrorMessage,
            this._dictationsPendingStatusLabel});
         this.statusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
         resources.ApplyResources(this.statusStrip, "statusStrip");
         this.statusStrip.Name = "statusStrip";
         //
         // labelErrorMessage
         //
         this.labelErrorMessage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
         this.labelErrorMessage.ForeColor = System.Drawing.Color.White;
         this.labelErrorMessage.Name = "labelErrorMessage";
         this.labelErrorMessage.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
         resources.ApplyResources(this.labelErrorMessage, "labelErrorMessage");
         this.labelErrorMessage.Spring = true;
         this.labelErrorMessage.Click += new System.EventHandler(labelErrorMessageClicked);
         //
         // _dictationsPendingStatusLabel
         //
         this._dictationsPendingStatusLabel.Name = "_dictationsPendingStatusLabel";
         this._dictationsPendingStatusLabel.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
         resources.ApplyResources(this._dictationsPendingStatusLabel, "_dictationsPendingStatusLabel");
         //
         // AudioForm
         //
         this.AcceptButton = this.buttonSave;
         resources.ApplyResources(this, "$this");
         this.CancelButton = this.buttonCancel;
         this.ControlBox = false;
         this.Controls.Add(this.statusStrip);
         this.Controls.Add(this.labelContext);
         this.Controls.Add(this.buttonCancel);
         this.Controls.Add(this.buttonSave);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "AudioForm";
         this.ShowInTaskbar = false;
         this.Load += new System.EventHandler(this.AudioForm_Load);
         this.statusStrip.ResumeLayout(false);
         this.statusStrip.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion

      #region Events
      /// <summary>
      /// Occurs before an audio recording is saved
      /// </summary>
      public event AudioSavingHandler AudioSaving;

      /// <summary>
      /// Occurs after an audio recording has been saved
      /// </summary>
      public event AudioSavedHandler AudioSaved;

      /// <summary>
      /// Occurs before the audio form is about to be closed
      /// </summary>
      public event AudioFormFinishingHandler AudioFormFinishing;

      /// <summary>
      /// Occurs after the audio form has been closed
      /// </summary>
      public event AudioFormFinishedHandler AudioFormFinished;

      #endregion

      #region Properties

      //------------------------------------------------------------------------
      //
      // IsActive
      //
      //   Gets whether the form is currently in use for recording/playback
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Gets whether the form is currently in use for recording/playback
      /// </summary>
      public bool IsActive
      {
         get { return _isActive; }
      }


      //------------------------------------------------------------------------
      //
      // Context
      //
      //  The current context object
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// The context of the form
      /// </summary>
      public object Context
      {
         get { return _context; }
         set { _context = value; }
      }


      //------------------------------------------------------------------------
      //
      // ContextDisplay
      //
      //  The display text for the context object
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// The context display text for the form
      /// </summary>
      public string ContextDisplay
      {
         get { return _contextDisplay; }
         set
         {
            _contextDisplay = value;
            // Setting this property touches a control, so it must be called on the UI thread.
            labelContext.Text = _contextDisplay;
         }
      }


      //------------------------------------------------------------------------
      //
      // ErrorMessage
      //
      //  The current error message displayed on the form
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// The error message displayed on the form
      /// </summary>
      public string ErrorMessage {
         get { return _errorMessage; }
         set 
         {
            _errorMessage = value;
            labelErrorMessage.Text = _errorMessage;
            // A null or empty message clears the problem flag. Any other text sets it.
            if ((value != null) && (!String.IsNullOrEmpty(value))) 
            { 
               ProblemExists = true; 
            }
            else 
            { 
               ProblemExists = false; 
            }
         }
      }

      //------------------------------------------------------------------------
      //
      // ProblemExists
      //
      //  Gets/Sets Indicates whether there is a current version mismatch error
      //  so we can change the button images appropriately
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Indicates whether there is a current version mismatch error
      /// so we can change the button images appropriately.
      /// </summary>
      public bool ProblemExists 
      {
         get { return _problemExists; }
         set { _problemExists = value; }
      }


      //------------------------------------------------------------------------
      //
      // StandardReportsAvailable
      //
      //   Gets the # of standard reports currently available
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Gets the # of standard reports currently available
      /// </summary>
      public int StandardReportsAvailable {
         // Reads the list count directly. The _standardReportsAvailable field is not used here.
         get { return _reportCollection.Count; }
      }


      //------------------------------------------------------------------------
      //
      // ReportCollection
      //
      //  Gets/Sets the report collection being passed from the external app
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Gets/Sets the report collection being passed from the external app
      /// </summary>
      public List<StandardDiagnosticReport> ReportCollection
      {
         get { return _reportCollection; }
         // Null is replaced with an empty list, so readers never see null.
         set { _reportCollection = value == null ? new List<StandardDiagnosticReport>() : value; }
      }      

      //------------------------------------------------------------------------
      // CompressionParams
      //
      //   Gets and sets the compression instructions for the audio file encoding.
      //------------------------------------------------------------------------
      public string CompressionParams
      {
         get
         {
            return _compressionParams;
         }

         set
         {
            _compressionParams = (value == null ? String.Empty : value);
         }
      }

      //------------------------------------------------------------------------
      //
      // RestoreDictationState
      //
      //   Gets/Sets whether the audio form should restore the current state
      //   of the dictation controller when it is closed
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Gets/Sets whether the audio form should restore the current state
      /// of the dictation controller when it is closed
      /// </summary>
      public bool RestoreDictationState
      {
         get { return _restoreDictationState; }
         set { _restoreDictationState = value; }
      }

      //------------------------------------------------------------------------
      //
      // TextSize
      //
      //   Gets/Sets the display size for reports
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Gets/Sets the display size for reports
      /// </summary>
      public int TextSize
      {
         get { return _textSize; }
         set { _textSize = value; }
      }


      //------------------------------------------------------------------------
      //
      // DictationsPendingCount
      //
      //   The current queue size of dictations that have not finished submitting to the server.
      //
      //------------------------------------------------------------------------
      public int DictationsPendingCount
      {
         set
         {
            // Negative counts are clamped to zero. This setter may be called from any thread,
            // because the label update marshals itself onto the UI thread.
            _dictationsPending = Math.Max(value, 0);
            UpdateStatusBarLabel();
         }
      }

      #endregion

      #region Public methods
      //------------------------------------------------------------------------
      //
      // UpdateForm
      //
      //   Updates the internal contents of the form with new information
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Updates the internal contents of the form with new information
      /// </summary>
      public virtual void UpdateForm()
      {
         labelErrorMessage.Invalidate();
         Update();
      }


      //------------------------------------------------------------------------
      //
      // ShowForRecording
      //
      //   Shows the form in recording mode
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Shows the form in recording mode
      /// </summary>
      public virtual void ShowForRecording()
      {
         _isActive = true;
         Show();
         Activate();
      }


      //------------------------------------------------------------------------
      //
      // ShowForPlaying
      //
      //   Shows the form in playing mode
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Shows the form in playing mode
      /// </summary>
      public virtual void ShowForPlaying(string fileName)
      {
         _isActive = true;
         Show();
         Activate();
      }
      #endregion

      #region Commands
      /// <summary>
      /// Processes a command such as Record, Play, Pause, etc
      /// </summary>
      public virtual void ProcessCommand(KeyEventArgs args)
      {
      }

      /// <summary>
      /// Called by ProcessCommand to perform the "Record" command
      /// </summary>
      public virtual void Record()
      {
      }

      /// <summary>
      /// Called by ProcessCommand to perform the "Play" command
      /// </summary>
      public virtual void Play()
      {
      }

      /// <summary>
      /// Called by ProcessCommand to perform the "Pause" command
      /// </summary>
      public virtual void Pause()
      {
      }

      /// <summary>
      /// Called by ProcessCommand to perform the "FastForward" command
      /// </summary>
      public virtual void FastForward()
      {
      }

      /// <summary>
      /// Called by ProcessCommand to perform the "Rewind" command
      /// </summary>
      public virtual void Rewind()
      {
      }

      /// <summary>
      /// Called by ProcessCommand to perform the "Save" command
      /// </summary>
      public virtual void Save()
      {
      }

      /// <summary>
      /// Called by ProcessCommand to perform the "Cancel" command
      /// </summary>
      public virtual void Cancel()
      {
      }

      /// <summary>
      /// Overridden method to catch command keypresses when the form doesn't have focus.
      /// </summary>
      protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
      {
         // Every command key is offered to ProcessCommand first, even if the form does not have
         // focus. The key then still goes through normal handling, such as the accept and cancel
         // buttons.
         ProcessCommand(new KeyEventArgs(keyData));
         return base.ProcessCmdKey(ref msg, keyData);
      }
      #endregion

      #region UI Event Handlers

      //------------------------------------------------------------------------
      //
      // AudioForm_Load
      //
      //   Makes the dialog box top-most and updates the status bar.
      //
      //------------------------------------------------------------------------
      private void AudioForm_Load(object sender, EventArgs e)
      {
         // TopMost is set on Load, so the dialog stays above the workstation windows while a
         // dictation is in progress.
         TopMost = true;


         UpdateStatusBarLabel();
      }  
      #region buttonSave_Click
      
      //------------------------------------------------------------------------
      //
      // buttonSave_Click
      //
      //   User pressed the Save button
      //
      //------------------------------------------------------------------------
      private void buttonSave_Click(object sender, EventArgs e)
      {
         Save();
      }
      #endregion
      #region buttonCancel_Click
      
      //------------------------------------------------------------------------
      //
      // buttonCancel_Click
      //
      //   User pressed the Cancel button
      //
      //------------------------------------------------------------------------
      private void buttonCancel_Click(object sender, EventArgs e)
      {
         Cancel();
      }
      #endregion
      #endregion

      #region Event Firing Methods
      //------------------------------------------------------------------------
      //
      // OnAudioSaving
      //
      //   Called when an audio file is about to be saved
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Fires the AudioSaving event indicating that the audio recording
      /// is about to be saved
      /// </summary>
      protected virtual void OnAudioSaving(AudioSavingEventArgs args)
      {
         // The form's context is stamped onto the arguments before the event is raised. Any
         // context set by the caller is overwritten.
         args.Context = _context;
         if (AudioSaving != null)
         {
            AudioSaving(this, args);
         }
      }


      //------------------------------------------------------------------------
      //
      // OnAudioSaved
      //
      //   Called after an audio file was saved
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Fires the AudioSaved event indicating that the audio recording
      /// has successfully been saved
      /// </summary>
      protected virtual void OnAudioSaved(AudioSavedEventArgs args)
      {
         args.Context = _context;
         if (AudioSaved != null)
         {
            AudioSaved(this, args);
         }
      }


      //------------------------------------------------------------------------
      //
      // OnAudioFormFinishing
      //
      //   Called before the audio form is about to close
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Fires the AudioFormFinishing event indicating that the audio form
      /// is about to be closed.
      /// </summary>
      protected virtual void OnAudioFormFinishing(AudioFormFinishingEventArgs args)
      {
         if (AudioFormFinishing != null)
         {
            AudioFormFinishing(this, args);
         }
      }


      //------------------------------------------------------------------------
      //
      // OnAudioFormFinished
      //
      //   Called after the audio form has been closed
      //
      //------------------------------------------------------------------------
      /// <summary>
      /// Fires the AudioFormFinished event indicating that the audio form
      /// has been closed by the user.
      /// </summary>
      protected virtual void OnAudioFormFinished(AudioFormFinishedEventArgs args)
      {
         // A canceled finish leaves the form marked active, because the dialog stays in use.
         if (!args.Canceled) 
            _isActive = false;
         if (AudioFormFinished != null) 
            AudioFormFinished(this, args);
      }
      #endregion

      #region Private methods
      
      //------------------------------------------------------------------------
      //
      // ExceptionMessages
      //
      //  This method iterates through an exception and its inner exception
      //  and returns a string of all the exception messages.
      //  
      //------------------------------------------------------------------------
      /// <summary>
      /// Return a list of all the exception messages
      /// </summary>
      protected static string ExceptionMessages(Exception ex)
      {
         string messages = "";
         while (ex != null)
         {
            // Each message, including the outermost one, is preceded by a line break. For example,
            // an exception with one inner exception yields "\r\nouter\r\ninner". A null input
            // returns an empty string.
            messages += "\r\n" + ex.Message;
            ex = ex.InnerException;
         }
         return messages;
      }

      /// <summary>
      /// Determine if the audio recording has been performed
      /// within the specified time frame.
      /// </summary>
      /// <returns></returns>
      protected bool IsAcceptableMessageTimeDifference(string messageType)
      {
         // Filters repeated commands. The first call is always accepted. A different message type
         // is always accepted. The same type is accepted only when more than 0.5 seconds have
         // passed since the previous call. For example, two "Record" requests 0.3 seconds apart
         // reject the second one. Rejected calls still update the stored time and type, so steady
         // repeats under 0.5 seconds apart keep being rejected.
         bool acceptable = false;

         // For a fast double-clicker.
         double currentMessageTime = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;
         double difference = 0;
         // Zero marks that no earlier request has been recorded. The difference of 1 is only a
         // value for the trace output.
         if (_previousMessageRequestTime == 0)
         {
            _previousMessageRequestTime = currentMessageTime;
            difference = 1;
            acceptable = true;
         }
         else
         {
            difference = (currentMessageTime - _previousMessageRequestTime);
            _previousMessageRequestTime = currentMessageTime;
            if(string.Equals(messageType, _previousMessageType))
            {
               if(difference > ACCEPTED_DIFFERENCE)
               {
                  acceptable = true;
               }
            }
            else
            {
               acceptable = true;
            }
         }
         _previousMessageType = messageType;
         Trace.WriteLine(string.Format("AUDIO FORM: Current {3} Message Time: {2} -> Message Time Difference {0}, Accepted = {1}", difference.ToString(), acceptable.ToString(), currentMessageTime.ToString(), messageType));
         return acceptable;
      }
      #endregion

      #region Error Message Events
      public event EventHandler ErrorMessageClicked;

      protected void OnErrorMessageClicked()
      {
         if (ErrorMessageClicked != null)
            ErrorMessageClicked(this, EventArgs.Empty);
      }

      protected virtual void labelErrorMessageClicked(object sender, EventArgs e)
      {
         OnErrorMessageClicked();
      }
      #endregion

      #region UpdateStatusBarLabel
      /// <summary>
      /// This method is is called on the same thread as the message loop thread, so that the user status can be
      /// updated.
      /// </summary>
      private void UpdateStatusBarLabel()
      {
         // When called off the UI thread, the update is posted and this method returns right away.
         // SynchronousRefreshAfxUiItems then calls back here on the UI thread, where
         // InvokeRequired is false. BeginInvoke needs the window handle to exist.
         if (this.InvokeRequired)
         {
            // Post the ui updating operation and return.
            this.BeginInvoke(new MethodInvoker(this.SynchronousRefreshAfxUiItems));
         }
         else
         {
            _dictationsPendingStatusLabel.Text = String.Format(Strings.AudioForm_0_DicationsPending, _dictationsPending);
         }
      }
      #endregion

      #region SynchronousRefreshAfxUiItems
      /// <summary>
      /// This method is called on the message loop thread, so controls can be manipulated
      /// </summary>
      private void SynchronousRefreshAfxUiItems()
      {
         UpdateStatusBarLabel();
      }
      #endregion
   }

   #region AudioSavingEventArgs

   //------------------------------------------------------------------------
   //
   // AudioSavingEventArgs
   //
   //   Event parameters for the AudioSaving event
   //
   //------------------------------------------------------------------------
   /// <summary>
   /// Event parameters for the AudioSaving event
   /// </summary>
   public class AudioSavingEventArgs : EventArgs
   {
      //---------------------------------------------------------------------
      // Member Data
      //---------------------------------------------------------------------

      public string RequestedFormat;
      /// <summary>
      /// Handlers can set this to ask that the save not proceed. This class does not read the flag
      /// itself.
      /// </summary>
      public bool Cancel;
      public object Context;
      private byte[] _audio;

      //---------------------------------------------------------------------
      //
      // Constructor
      //
      //---------------------------------------------------------------------
      /// <summary>
      /// Default constructor
      /// </summary>
      public AudioSavingEventArgs(string defaultFormat)
      {
         RequestedFormat = defaultFormat;
      }
      
      /// <summary>
      /// Gets/Sets the Audio byte stream
      /// </summary>
      public byte[] Audio
      { 
         get 
         {
            return _audio; 
         } 
         set 
         { 
            _audio = value;
         } 
      }
   }
   #endregion

   #region AudioSavedEventArgs

   //------------------------------------------------------------------------
   //
   // AudioSavedEventArgs
   //
   //   Event parameters for the AudioSaved event
   //
   //------------------------------------------------------------------------
   /// <summary>
   /// Event parameters for the AudioSaved event
   /// </summary>
   public class AudioSavedEventArgs : EventArgs
   {
      //---------------------------------------------------------------------
      // Member Data
      //---------------------------------------------------------------------

      public string FileFormat;
      public string FileName;
      public object Context;
      public bool Canceled;
      private AudioSavingEventArgs _saveInfo;

      //---------------------------------------------------------------------
      //
      // Constructor
      //
      //---------------------------------------------------------------------
      /// <summary>
      /// Default constructor
      /// </summary>
      public AudioSavedEventArgs(string fileFormat, string fileName)
      {
         FileFormat = fileFormat;
         FileName = fileName;
      }

      /// <summary>
      /// Constructor that contains information from the saving routine
      /// </summary>
      public AudioSavedEventArgs(AudioSavingEventArgs args, string fileName)
      {
         // This constructor does not set FileFormat, which stays null. The saving arguments stay
         // available through SaveInfo.
         SaveInfo = args;
         FileName = fileName;
      }

      /// <summary>
      /// Gets/Sets information generated by the AudioSaving event if implemented by the app
      /// </summary>
      public AudioSavingEventArgs SaveInfo
      { 
         get { return _saveInfo; } 
         set { _saveInfo = value; } 
      }

   }
   #endregion

   #region AudioFormFinishingEventArgs

   //------------------------------------------------------------------------
   //
   // AudioFormFinishingEventArgs
   //
   //   Event parameters for the AudioFormFinishing event
   //
   //------------------------------------------------------------------------
   /// <summary>
   /// Event parameters for the AudioFormFinishing event
   /// </summary>
   public class AudioFormFinishingEventArgs : EventArgs
   {
      //---------------------------------------------------------------------
      // Member Data
      //---------------------------------------------------------------------

      public bool Cancel;
      /// <summary>
      /// Handlers can set this to ask that the form not close. This class does not read the flag
      /// itself.
      /// </summary>
      public FinishActionTypes ActionType;

      //---------------------------------------------------------------------
      //
      // Constructor
      //
      //---------------------------------------------------------------------
      /// <summary>
      /// Default constructor
      /// </summary>
      /// <param name="actionType"></param>
      public AudioFormFinishingEventArgs(FinishActionTypes actionType)
      {
         ActionType = actionType;
      }
   }
   #endregion

   #region AudioFormFinishedEventArgs
   //------------------------------------------------------------------------
   //
   // AudioFormFinishedEventArgs
   //
   //   Event parameters for the AudioFormFinished event
   //
   //------------------------------------------------------------------------
   /// <summary>
   /// Event parameters for the AudioFormFinished event
   /// </summary>
   public class AudioFormFinishedEventArgs : EventArgs
   {
      //---------------------------------------------------------------------
      // Member Data
      //---------------------------------------------------------------------

      public bool Canceled;
      public FinishActionTypes ActionType;

      //---------------------------------------------------------------------
      //
      // Constructor
      //
      //---------------------------------------------------------------------
      /// <summary>
      /// Default constructor
      /// </summary>
      /// <param name="actionType"></param>
      public AudioFormFinishedEventArgs(FinishActionTypes actionType)
      {
         ActionType = actionType;
      }

      /// <summary>
      /// Constructor with canceled flag
      /// </summary>
      public AudioFormFinishedEventArgs(FinishActionTypes actionType, bool canceled)
      {
         ActionType = actionType;
         // When true, OnAudioFormFinished leaves the form marked active.
         Canceled = canceled;
      }
   }
   #endregion
}
