/*
 * Carries each dictation from request to upload. TryStartDictation moves to the form's thread,
 * builds a SavingContext from the arguments, has LoadProcedure fill it from the RIS, then creates
 * and shows an audio form. When that form raises AudioSaved, the recording's bytes are queued
 * through DictationUploadManager. A two-second timer and the audio form events keep the pending
 * count in the label, the title and the audio form in step. The two buttons act on _savingContext,
 * the context of the last request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Meltavex.Common.Configuration;
using Meltavex.Common.Multimedia;
using Meltavex.Common.Remoting;
using Meltavex.Instrumentation;
using Meltavex.Integration.RIS;
using Meltavex.Multimedia.DictationLauncher;
using Meltavex.Utilities;
using Strings = Meltavex.Multimedia.DictationLauncher.Strings;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
	/// <summary>
	/// The launcher's main window. It shows how many dictations wait for upload, and for each start
	/// request (launch arguments, a second launch, a hand-off file) it finds the procedure on the
	/// RIS, opens the audio form and queues the saved recording through DictationUploadManager.
	/// </summary>
	public class StartupForm : Form
	{
		public delegate void TryStartDictationDelegate(Arguments args);
		public delegate void TryCloseDictationDelegate(Arguments args);

		/// <summary>
		/// Created only in StartupFormLoad. Until then every pending-count read treats it as zero.
		/// </summary>
		private DictationUploadManager _uploadManager;
		/// <summary>
		/// The last audio form created. It stays referenced after it is disposed, so each use
		/// checks IsDisposed first.
		/// </summary>
		private AudioForm _audioForm;
		private SavingContext _savingContext;
		private string _compressionParams = String.Empty;

		private Label _labelPending;
		private Label _labelUploadAutomatically;
		private Button _buttonReports;
		private Button _buttonViewReport;
		/// <summary>
		/// A Windows Forms timer, so Tick (every 2000 ms) runs on the form's thread and may update
		/// the controls.
		/// </summary>
		private Timer _pendingTimer;

		public StartupForm()
		{
			InitializeComponent();
		}

		#region Properties
		public string CompressionParams
		{
			get { return _compressionParams; }
			// Null is stored as an empty string, so the value handed to each audio form is never
			// null.
			set { _compressionParams = value ?? String.Empty; }
		}

		public bool RestoreDictationState { get; set; }

		public int TextSize { get; set; }

		/// <summary>
		/// The request to start once the form has loaded, when StartDictatingOnLoad is set.
		/// </summary>
		public Arguments StartupArgs { get; set; }

		/// <summary>
		/// Read only in StartupFormLoad, so setting it after the form has loaded starts nothing.
		/// </summary>
		public bool StartDictatingOnLoad { get; set; }

		/// <summary>
		/// True once the form has loaded; requests from a second launch are dropped before that.
		/// </summary>
		public bool IsInitialized { get; private set; }

		/// <summary>
		/// The context of the last start request.
		/// </summary>
		public SavingContext SavingContext
		{
			get { return _savingContext; }
		}
		#endregion

		private void InitializeComponent()
		{
			_labelPending = new Label();
			_labelUploadAutomatically = new Label();
			_buttonReports = new Button();
			_buttonViewReport = new Button();
			_pendingTimer = new Timer();
			SuspendLayout();

			_labelPending.Location = new System.Drawing.Point(12, 12);
			_labelPending.Size = new System.Drawing.Size(300, 20);
			_labelPending.Name = "_labelPending";

			_labelUploadAutomatically.Location = new System.Drawing.Point(12, 36);
			_labelUploadAutomatically.Size = new System.Drawing.Size(300, 20);
			_labelUploadAutomatically.Name = "_labelUploadAutomatically";
			_labelUploadAutomatically.Text = Strings.DictationsUploadAutomaticallyText;

			_buttonReports.Location = new System.Drawing.Point(12, 66);
			_buttonReports.Size = new System.Drawing.Size(145, 26);
			_buttonReports.Name = "_buttonReports";
			_buttonReports.Text = "Existing Reports...";
			_buttonReports.Click += ButtonReportsClick;

			_buttonViewReport.Location = new System.Drawing.Point(167, 66);
			_buttonViewReport.Size = new System.Drawing.Size(145, 26);
			_buttonViewReport.Name = "_buttonViewReport";
			_buttonViewReport.Text = "View Report...";
			_buttonViewReport.Click += ButtonViewReportClick;

			_pendingTimer.Interval = 2000;
			_pendingTimer.Tick += (sender, e) => UpdatePendingCount();

			ClientSize = new System.Drawing.Size(324, 104);
			Controls.Add(_labelPending);
			Controls.Add(_labelUploadAutomatically);
			Controls.Add(_buttonReports);
			Controls.Add(_buttonViewReport);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			Name = "StartupForm";
			Text = Strings.R_DictationLauncher0001;
			Load += StartupFormLoad;
			FormClosing += StartupFormClosing;
			ResumeLayout(false);
		}

		private void StartupFormLoad(object sender, EventArgs e)
		{
			// The manager is created before the first UpdatePendingCount so the first count shown
			// is real. IsInitialized is set before the startup request runs.
			_uploadManager = new DictationUploadManager();
			UpdatePendingCount();
			_pendingTimer.Start();
			IsInitialized = true;
			if (StartDictatingOnLoad && StartupArgs != null)
			{
				TryStartDictation(StartupArgs);
			}
		}

		private void StartupFormClosing(object sender, FormClosingEventArgs e)
		{
			int pending = _uploadManager == null ? 0 : _uploadManager.DictationsToUpload;
			// A user closing the window while dictations wait for upload is asked first.
			if (e.CloseReason == CloseReason.UserClosing && pending > 0 &&
				MessageBoxOnTop.Show(this, string.Format(Strings.R_StartupForm0014, pending), Strings.R_StartupForm0015, MessageBoxButtons.YesNo) != DialogResult.Yes)
			{
				e.Cancel = true;
				return;
			}
			// The timer stops only when the close is not cancelled.
			_pendingTimer.Stop();
		}

		private void UpdatePendingCount()
		{
			int pending = _uploadManager == null ? 0 : _uploadManager.DictationsToUpload;
			_labelPending.Text = string.Format("{0}: {1}", Strings.DictationsPendingText, pending);
			// With 3 pending, the label reads the pending text followed by ": 3" and the title
			// uses the pending format. At 0 the plain title comes back.
			Text = pending > 0 ? string.Format(Strings.MeltavexDictation_0_DictationsPending, pending) : Strings.R_DictationLauncher0001;
			if (_audioForm != null && !_audioForm.IsDisposed)
			{
				_audioForm.DictationsPendingCount = pending;
			}
		}

		#region Start and close requests
		/// <summary>
		/// Starts a dictation for the procedure the arguments name. Runs on the form's thread.
		/// </summary>
		public void TryStartDictation(Arguments args)
		{
			// Calls from another thread are marshalled here. Invoke blocks the caller until the
			// start request has finished on the form's thread.
			if (InvokeRequired)
			{
				Invoke(new TryStartDictationDelegate(TryStartDictation), args);
				return;
			}

			try
			{
				// One dictation at a time: a running one is brought to the front.
				if (_audioForm != null && !_audioForm.IsDisposed && _audioForm.IsActive)
				{
					_audioForm.Activate();
					return;
				}

				// _savingContext is replaced before the lookup, so after a failed load the buttons
				// work on this request's context.
				_savingContext = CreateSavingContext(args);
				if (!LoadProcedure(_savingContext))
				{
					return;
				}

				// The viewer names the form to use (basic or speech recognition) by its type.
				string audioFormType = GetValue(args, "AudioFormType");
				// Type.GetType is told to throw when the type is missing, and a type that is not
				// an AudioForm fails the cast. Both end in the catch below.
				_audioForm = string.IsNullOrEmpty(audioFormType) ? new BasicAudioForm() : (AudioForm)Activator.CreateInstance(Type.GetType(audioFormType, true));
				_audioForm.Context = _savingContext;
				_audioForm.CompressionParams = CompressionParams;
				_audioForm.RestoreDictationState = RestoreDictationState;
				_audioForm.TextSize = TextSize;
				// Falls back to the procedure's patient name, which CreateSavingContext does not
				// set.
				_audioForm.ContextDisplay = GetValue(args, "ContextDisplay") ?? _savingContext.Procedure.PatientName;
				_audioForm.ErrorMessage = GetValue(args, "Message");
				_audioForm.AudioSaved += AudioFormAudioSaved;
				_audioForm.AudioFormFinished += AudioFormFinished;
				// Pushes the current count into the new form before it is shown.
				UpdatePendingCount();

				string fileName = GetValue(args, "Filename");
				if (!string.IsNullOrEmpty(fileName))
				{
					// A bare file name is looked up in the Dictations folder.
					_audioForm.ShowForPlaying(AudioPlayer.GetAudioFile(fileName));
				}
				else
				{
					_audioForm.ShowForRecording();
				}
			}
			catch (Exception ex)
			{
				// Any failure in this block, including creating the form, is logged and shown, and
				// no dictation starts.
				Logging.Default.Error("Unable to start dictation.", ex);
				MessageBoxOnTop.Show(this, string.Format(Strings.R_StartupForm0007, Logging.ExceptionMessages(ex)), Strings.R_StartupForm0017);
			}
		}

		/// <summary>
		/// An Exit request: cancels a running dictation and closes the launcher.
		/// </summary>
		public void TryCloseDictation(Arguments args)
		{
			if (InvokeRequired)
			{
				Invoke(new TryCloseDictationDelegate(TryCloseDictation), args);
				return;
			}

			if (_audioForm != null && !_audioForm.IsDisposed && _audioForm.IsActive)
			{
				// The running dictation is cancelled first. Close then raises FormClosing, which
				// may still ask about pending uploads.
				_audioForm.Cancel();
			}
			Close();
		}

		/// <summary>
		/// The RIS connection and procedure named by the start arguments.
		/// </summary>
		public static SavingContext CreateSavingContext(Arguments args)
		{
			var context = new SavingContext();
			context.ConnectionInfo.Address = GetValue(args, "RemoteAddress");
			context.ConnectionInfo.RemotingObject = GetValue(args, "RemotingObject");
			int port;
			// A missing or non-numeric port leaves the port as it was: "104" sets 104, "abc"
			// changes nothing.
			if (int.TryParse(GetValue(args, "RemotePort"), NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
			{
				context.ConnectionInfo.Port = port;
			}

			context.ProcedureIdentifier.PatientID = GetValue(args, IntegrationParameters.PatientId.ToString());
			context.ProcedureIdentifier.PatientGroup = GetValue(args, IntegrationParameters.PatientGroup.ToString());
			context.ProcedureIdentifier.Accession = GetValue(args, IntegrationParameters.AccessionNumber.ToString());
			context.ProcedureIdentifier.StudyUID = GetValue(args, IntegrationParameters.StudyInstanceUid.ToString());
			context.ProcedureIdentifier.Modality = GetValue(args, "Modality");
			context.ProcedureIdentifier.FacilityName = GetValue(args, "Facility");

			// Patient and Procedure get the same identifiers, so the context is complete when
			// LoadProcedure returns early without a RIS address.
			context.Patient.PatientID = context.ProcedureIdentifier.PatientID;
			context.Patient.PatientGroup = context.ProcedureIdentifier.PatientGroup;
			context.Procedure.PatientID = context.ProcedureIdentifier.PatientID;
			context.Procedure.PatientGroup = context.ProcedureIdentifier.PatientGroup;
			context.Procedure.Accession = context.ProcedureIdentifier.Accession;
			context.Procedure.StudyUID = context.ProcedureIdentifier.StudyUID;
			return context;
		}

		private static string GetValue(Arguments args, string key)
		{
			string value;
			// An empty value counts the same as a missing key, and a null args gives null for
			// every key.
			return args != null && args.TryGetValue(key, out value) && !string.IsNullOrEmpty(value) ? value : null;
		}

		/// <summary>
		/// Asks the RIS for the procedure (the user chooses when several match), its patient and its
		/// reports. Without a RIS address the dictation is kept against the identifiers given.
		/// </summary>
		private bool LoadProcedure(SavingContext context)
		{
			if (string.IsNullOrEmpty(context.ConnectionInfo.Address))
			{
				return true;
			}

			IIntegration integration;
			List<Procedure> procedures;
			try
			{
				integration = GetIntegration(context.ConnectionInfo);
				procedures = integration.FindProcedures(new ProcedureFilter
				{
					PatientID = context.ProcedureIdentifier.PatientID,
					PatientGroup = context.ProcedureIdentifier.PatientGroup,
					Accession = context.ProcedureIdentifier.Accession,
					StudyUID = context.ProcedureIdentifier.StudyUID,
					Modality = context.ProcedureIdentifier.Modality
				});
			}
			catch (Exception ex)
			{
				Logging.Default.Error("Unable to reach the dictation server.", ex);
				MessageBoxOnTop.Show(this, string.Format(Strings.R_StartupForm0011, Logging.ExceptionMessages(ex)), Strings.R_StartupForm0020);
				return false;
			}

			if (procedures == null || procedures.Count == 0)
			{
				MessageBoxOnTop.Show(this, Strings.R_StartupForm0023, Strings.R_StartupForm0022);
				return false;
			}

			// A single match is taken as it is. With several, cancelling the chooser aborts the
			// start, and an ID the list lacks falls back to the first match.
			Procedure procedure = procedures[0];
			if (procedures.Count > 1)
			{
				using (var chooser = new ChooseProcedureForm { ResultsList = procedures })
				{
					if (chooser.ShowDialog(this) != DialogResult.OK || chooser.ProcedureID == null)
					{
						return false;
					}
					procedure = procedures.Find(p => p.ProcedureID == chooser.ProcedureID) ?? procedure;
				}
			}

			// The identifiers are overwritten with the RIS's own values, so the detail, report and
			// upload calls all use them.
			context.Procedure = procedure;
			context.ProcedureIdentifier.ProcedureID = procedure.ProcedureID;
			context.ProcedureIdentifier.PatientID = procedure.PatientID;
			context.ProcedureIdentifier.PatientGroup = procedure.PatientGroup;
			context.ProcedureIdentifier.Accession = procedure.Accession;
			context.ProcedureIdentifier.StudyUID = procedure.StudyUID;
			try
			{
				Patient patient;
				Order order;
				Procedure details;
				// Only the patient is kept, and only when it is not null. The order and details
				// are dropped.
				integration.GetProcedureDetails(context.ProcedureIdentifier, out patient, out order, out details);
				if (patient != null)
				{
					context.Patient = patient;
				}
				// Null becomes an empty list, so ButtonReportsClick can read Count.
				context.ExistingReports = integration.GetDiagnosticReports(context.ProcedureIdentifier) ?? new List<DiagnosticReport>();
			}
			catch (Exception ex)
			{
				Logging.Default.Error("Unable to read the procedure details.", ex);
				MessageBoxOnTop.Show(this, string.Format(Strings.R_StartupForm0011, Logging.ExceptionMessages(ex)), Strings.R_StartupForm0020);
				return false;
			}
			return true;
		}

		private static IIntegration GetIntegration(ConnectionInfo connectionInfo)
		{
			// Each call asks RemotingHelper for the remote object again, using the connection's
			// object name, address and port.
			return RemotingHelper.GetRemoteObject<IIntegration>(connectionInfo.RemotingObject, connectionInfo.Address, connectionInfo.Port);
		}
		#endregion

		#region Audio form events
		private void AudioFormAudioSaved(object sender, AudioSavedEventArgs args)
		{
			// Uses the context carried by the event arguments rather than _savingContext.
			var context = (SavingContext)args.Context;
			if (args.Canceled || !File.Exists(args.FileName))
			{
				MessageBoxOnTop.Show(this, Strings.R_StartupForm0016, Strings.R_StartupForm0017);
				return;
			}

			// The audio form deletes its recording once this returns, so the bytes are queued now.
			var reportInfo = new ReportInfo { Type = ReportType.AUDIO, Format = ReportFormat.AUDIO, State = ReportState.Dictated };
			// The whole recording is read into memory as one byte array.
			DictationUploadManager.UploadReport(context.ConnectionInfo, context.ProcedureIdentifier, context.Patient, reportInfo, File.ReadAllBytes(args.FileName));
			Trace.WriteLine(string.Format("<Dictation> Dictation queued for upload: {0}", args.FileName));
			UpdatePendingCount();
		}

		private void AudioFormFinished(object sender, AudioFormFinishedEventArgs args)
		{
			UpdatePendingCount();
		}
		#endregion

		#region Buttons
		private void ButtonReportsClick(object sender, EventArgs e)
		{
			// With no request made yet, or no reports loaded, only a message is shown.
			if (_savingContext == null || _savingContext.ExistingReports.Count == 0)
			{
				MessageBoxOnTop.Show(this, Strings.R_StartupForm0021, Strings.R_StartupForm0025);
				return;
			}
			using (var form = new ReportListForm(_savingContext))
			{
				form.ShowDialog(this);
			}
		}

		private void ButtonViewReportClick(object sender, EventArgs e)
		{
			// A report can only be viewed through the RIS, so a context without an address only
			// gets a message.
			if (_savingContext == null || string.IsNullOrEmpty(_savingContext.ConnectionInfo.Address))
			{
				MessageBoxOnTop.Show(this, Strings.R_StartupForm0018, Strings.R_StartupForm0027);
				return;
			}
			try
			{
				// The URL comes from the RIS for the current procedure identifier, with null as
				// the second argument.
				string url = GetIntegration(_savingContext.ConnectionInfo).GetDiagnosticReportURL(_savingContext.ProcedureIdentifier, null);
				var viewer = new ReportViewerForm();
				viewer.URL = url;
				viewer.Show(this);
			}
			catch (Exception ex)
			{
				Logging.Default.Error("Unable to open the report.", ex);
				MessageBoxOnTop.Show(this, Strings.R_StartupForm0019, Strings.R_StartupForm0029);
			}
		}
		#endregion
	}
}
