/*
 * Drives cine playback on a Voxar3DControl through a tool window. The VCR buttons call play, stop
 * and jump on the control, and the loop/bounce radios and the speed trackbar write straight
 * through to it. Three text fields stage the series extent and either the image count or the
 * spacing, and Apply or Cancel commits or reverts them. The VoxarControl setter has to run before
 * any handler that touches the control, because it turns cine mode on and fills every field from
 * the control. Closing stops any playback this dialog started and turns cine mode off.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D.Dialogs {
	public class CineDialog : Form {
		private Voxar3DControl _voxarControl;
		/// <summary>
		/// These hold the field text as last written by UpdateTextProperties, so Cancel can put it
		/// back.
		/// </summary>
		private string _storedSeriesExtent = string.Empty;
		private string _storedSeriesIndex = string.Empty;
		private string _storedNumImages = string.Empty;
		/// <summary>
		/// This is true only while UpdateTextProperties fills the fields, so its own TextChanged
		/// events do not enable Apply and Cancel.
		/// </summary>
		private bool _loading;
		/// <summary>
		/// This is set by the play buttons and cleared by Stop. It decides which VCR buttons are
		/// enabled and whether closing must call CineStop.
		/// </summary>
		private bool _playing;

		private IContainer components;
		private Button _btnDone;
		private Button _btnJumpFirst;
		private Button _btnPlayBackward;
		private Button _btnStop;
		private Button _btnPlayForward;
		private Button _btnJumpLast;
		private GroupBox groupBox1;
		private Button _btnApply;
		private RadioButton _optCineLoop;
		private RadioButton _optCineBounce;
		private Label label5;
		private Label label4;
		private TextBox _txtSeriesIndex;
		private TextBox _txtNumberOfImages;
		private TextBox _txtSeriesExtent;
		private Label label1;
		private Button _btnCapture;
		private Button _btnSpanWholeVolume;
		private RadioButton _optNumberOfImages;
		private RadioButton _optSeriesIndex;
		private Button _btnCancel;
		private CheckBox _chkShowAdjustmentControls;
		private TrackBar _tbSpeed;
		private Label label2;
		private Label _lblCineSpeed;

		public CineDialog() {
			InitializeComponent();
			// Apply and Cancel become enabled only after a user edit, in OnFieldTextChanged.
			_btnApply.Enabled = false;
			_btnCancel.Enabled = false;
			// These handlers are attached here and detached in OnFormClosed.
			_txtSeriesExtent.TextChanged += OnFieldTextChanged;
			_txtSeriesIndex.TextChanged += OnFieldTextChanged;
			_txtNumberOfImages.TextChanged += OnFieldTextChanged;
			_tbSpeed.ValueChanged += OnSpeedChanged;
			// Location and width are saved and put back, so that capping MaximumSize (width 0
			// meaning no width limit) constrains only the trackbar's height.
			System.Drawing.Point loc = _tbSpeed.Location;
			int width = _tbSpeed.Width;
			_tbSpeed.MaximumSize = new System.Drawing.Size(0, SystemInformation.ToolWindowCaptionHeight);
			_tbSpeed.Location = loc;
			_tbSpeed.Width = width;
			// Because _playing is still false, Stop starts out disabled.
			UpdateVcrState();
		}


		public Voxar3DControl VoxarControl {
			get {
				return _voxarControl;
			}
			set {
				_voxarControl = value;
				_voxarControl.CineMode = true;
				// If neither dispatch is active, both radios stay unchecked. So the text boxes are
				// enabled explicitly below rather than through the CheckedChanged handlers.
				_optNumberOfImages.Checked = _voxarControl.IsDispatchActive(VoxarDispatchID.SeriesDefinitionSpecifyNumImages);
				_optSeriesIndex.Checked = _voxarControl.IsDispatchActive(VoxarDispatchID.SeriesDefinitionSpecifySeriesIndex);
				_txtNumberOfImages.Enabled = _optNumberOfImages.Checked;
				_txtSeriesIndex.Enabled = _optSeriesIndex.Checked;

				_chkShowAdjustmentControls.Checked = _voxarControl.CineShowAdjustmentControls;

				_optCineBounce.Checked = (_voxarControl.CinePlayMode == CinePlayMode.Bounce);
				_optCineLoop.Checked = (_voxarControl.CinePlayMode == CinePlayMode.Loop);

				
				// Setting Value fires OnSpeedChanged, which writes the truncated speed back to the
				// control. A speed outside 0 to 100 makes TrackBar throw.
				_tbSpeed.Value = (int)_voxarControl.CineSpeed;
				_lblCineSpeed.Text = Convert.ToString(_tbSpeed.Value);
				UpdateTextProperties();
			}
		}

		#region Overrides


		protected override void OnFormClosed(FormClosedEventArgs e) {
			base.OnFormClosed(e);
			if (_playing)
				_voxarControl.CineStop();
			try {
				_voxarControl.CineMode = false;
			} catch { } // Account for possible AccessViolation and set cineMode back to false
			_txtSeriesExtent.TextChanged -= OnFieldTextChanged;
			_txtSeriesIndex.TextChanged -= OnFieldTextChanged;
			_txtNumberOfImages.TextChanged -= OnFieldTextChanged;
			_tbSpeed.ValueChanged -= OnSpeedChanged;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region Event Handlers

		private void OnDoneClicked(object sender, EventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}

		private void OnJumpFirstClicked(object sender, EventArgs e) {
			_voxarControl.CineJump(CineJumpPosition.First);
		}

		private void OnPlayBackwardClicked(object sender, EventArgs e) {
			_voxarControl.CinePlay(CinePlayDirection.Backward);
			_playing = true;
			UpdateVcrState();
		}

		private void OnSpeedChanged(object sender, EventArgs e) {
			_voxarControl.CineSpeed = _tbSpeed.Value;
			_lblCineSpeed.Text = Convert.ToString(_voxarControl.CineSpeed);
		}

		private void OnStopClicked(object sender, EventArgs e) {
			_voxarControl.CineStop();
			_playing = false;
			UpdateVcrState();
		}

		private void OnPlayForwardClicked(object sender, EventArgs e) {
			_voxarControl.CinePlay(CinePlayDirection.Forward);
			_playing = true;
			UpdateVcrState();
		}

		private void OnJumpLastClicked(object sender, EventArgs e) {
			_voxarControl.CineJump(CineJumpPosition.Last);
		}

		private void OnSpanWholeVolumeClicked(object sender, EventArgs e) {
			_voxarControl.CineSpanWholeVolume();
			UpdateTextProperties();
		}

		private void OnApplyClicked(object sender, EventArgs e) {
			// Parse throws on empty or non-numeric text, and then nothing is applied. Only the
			// selected quantity, image count or spacing, is sent after the extent.
			_voxarControl.CineExtentMM = Double.Parse(_txtSeriesExtent.Text);
			if (_optNumberOfImages.Checked)
				_voxarControl.CineNumberOfImages = Int32.Parse(_txtNumberOfImages.Text);
			else
				_voxarControl.CineDeltaMM = Double.Parse(_txtSeriesIndex.Text);
			// This reloads the values the control actually settled on, in rounded form.
			UpdateTextProperties();

			_btnApply.Enabled = false;
			_btnCancel.Enabled = false;
		}

		private void OnCancelClicked(object sender, EventArgs e) {
			// Restoring the text fires TextChanged with _loading false, which re-enables the
			// buttons. That is why they are disabled afterwards.
			_txtSeriesExtent.Text = _storedSeriesExtent;
			_txtSeriesIndex.Text = _storedSeriesIndex;
			_txtNumberOfImages.Text = _storedNumImages;

			_btnApply.Enabled = false;
			_btnCancel.Enabled = false;
		}

		private void OnCaptureClicked(object sender, EventArgs e) {
			_voxarControl.CineCapture();
		}

		private void OnCineBounceCheckedChanged(object sender, EventArgs e) {
			_voxarControl.CinePlayMode = CinePlayMode.Bounce;
		}

		private void OnCineLoopCheckedChanged(object sender, EventArgs e) {
			_voxarControl.CinePlayMode = CinePlayMode.Loop;
		}

		private void OnFieldTextChanged(object sender, EventArgs e) {
			if (!_loading) {
				_btnApply.Enabled = true;
				_btnCancel.Enabled = true;
			}
		}

		private void OnSeriesIndexCheckedChanged(object sender, EventArgs e) {
			_txtNumberOfImages.Enabled = false;
			_txtSeriesIndex.Enabled = true;
		}

		private void OnNumberOfImagesCheckedChanged(object sender, EventArgs e) {
			_txtSeriesIndex.Enabled = false;
			_txtNumberOfImages.Enabled = true;
		}

		private void OnShowAdjustmentControlsCheckedChanged(object sender, EventArgs e) {
			_voxarControl.CineShowAdjustmentControls = _chkShowAdjustmentControls.Checked;
		}
		#endregion

		#region Helper Functions

		/// <summary>
		/// Values are rounded to whole millimetres with Math.Round's default banker's rounding, so
		/// 12.5 shows as "12" and 13.5 as "14". The snapshot is taken from the rounded text, so
		/// Cancel restores exactly what was displayed.
		/// </summary>
		public void UpdateTextProperties() {
			_loading = true;
			_txtSeriesExtent.Text = Convert.ToString(Math.Round(_voxarControl.CineExtentMM, 0));
			_txtSeriesIndex.Text = Convert.ToString(Math.Round(_voxarControl.CineDeltaMM, 0));
			_txtNumberOfImages.Text = Convert.ToString(_voxarControl.CineNumberOfImages);
			_storedSeriesExtent = _txtSeriesExtent.Text;
			_storedSeriesIndex = _txtSeriesIndex.Text;
			_storedNumImages = _txtNumberOfImages.Text;
			_loading = false;
		}

		/// <summary>
		/// Either Stop alone is enabled or both play buttons are, never all three.
		/// </summary>
		private void UpdateVcrState() {
			if (_playing) {
				_btnStop.Enabled = true;
				_btnPlayBackward.Enabled = false;
				_btnPlayForward.Enabled = false;
			} else {
				_btnStop.Enabled = false;
				_btnPlayBackward.Enabled = true;
				_btnPlayForward.Enabled = true;
			}
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Layout and text come from the resource file. The speed trackbar runs from the default
		/// minimum of 0 to 100 and starts at 1.
		/// </summary>
		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CineDialog));
			_btnDone = new Button();
			_btnJumpFirst = new Button();
			_btnPlayBackward = new Button();
			_btnStop = new Button();
			_btnPlayForward = new Button();
			_btnJumpLast = new Button();
			groupBox1 = new GroupBox();
			_btnCancel = new Button();
			_btnSpanWholeVolume = new Button();
			_optNumberOfImages = new RadioButton();
			_optSeriesIndex = new RadioButton();
			label5 = new Label();
			label4 = new Label();
			_txtSeriesIndex = new TextBox();
			_txtNumberOfImages = new TextBox();
			_txtSeriesExtent = new TextBox();
			label1 = new Label();
			_btnApply = new Button();
			_optCineBounce = new RadioButton();
			_optCineLoop = new RadioButton();
			_btnCapture = new Button();
			_chkShowAdjustmentControls = new CheckBox();
			_tbSpeed = new TrackBar();
			label2 = new Label();
			_lblCineSpeed = new Label();
			groupBox1.SuspendLayout();
			((ISupportInitialize)_tbSpeed).BeginInit();
			SuspendLayout();
			// 
			// _btnDone
			// 
			_btnDone.DialogResult = DialogResult.OK;
			resources.ApplyResources(_btnDone, "_btnDone");
			_btnDone.Name = "_btnDone";
			_btnDone.UseVisualStyleBackColor = true;
			_btnDone.Click += OnDoneClicked;
			// 
			// _btnJumpFirst
			// 
			resources.ApplyResources(_btnJumpFirst, "_btnJumpFirst");
			_btnJumpFirst.Name = "_btnJumpFirst";
			_btnJumpFirst.UseVisualStyleBackColor = true;
			_btnJumpFirst.Click += OnJumpFirstClicked;
			// 
			// _btnPlayBackward
			// 
			resources.ApplyResources(_btnPlayBackward, "_btnPlayBackward");
			_btnPlayBackward.Name = "_btnPlayBackward";
			_btnPlayBackward.UseVisualStyleBackColor = true;
			_btnPlayBackward.Click += OnPlayBackwardClicked;
			// 
			// _btnStop
			// 
			resources.ApplyResources(_btnStop, "_btnStop");
			_btnStop.Name = "_btnStop";
			_btnStop.UseVisualStyleBackColor = true;
			_btnStop.Click += OnStopClicked;
			// 
			// _btnPlayForward
			// 
			resources.ApplyResources(_btnPlayForward, "_btnPlayForward");
			_btnPlayForward.Name = "_btnPlayForward";
			_btnPlayForward.UseVisualStyleBackColor = true;
			_btnPlayForward.Click += OnPlayForwardClicked;
			// 
			// _btnJumpLast
			// 
			resources.ApplyResources(_btnJumpLast, "_btnJumpLast");
			_btnJumpLast.Name = "_btnJumpLast";
			_btnJumpLast.UseVisualStyleBackColor = true;
			_btnJumpLast.Click += OnJumpLastClicked;
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(_btnCancel);
			groupBox1.Controls.Add(_btnSpanWholeVolume);
			groupBox1.Controls.Add(_optNumberOfImages);
			groupBox1.Controls.Add(_optSeriesIndex);
			groupBox1.Controls.Add(label5);
			groupBox1.Controls.Add(label4);
			groupBox1.Controls.Add(_txtSeriesIndex);
			groupBox1.Controls.Add(_txtNumberOfImages);
			groupBox1.Controls.Add(_txtSeriesExtent);
			groupBox1.Controls.Add(label1);
			groupBox1.Controls.Add(_btnApply);
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// _btnCancel
			// 
			_btnCancel.DialogResult = DialogResult.OK;
			resources.ApplyResources(_btnCancel, "_btnCancel");
			_btnCancel.Name = "_btnCancel";
			_btnCancel.UseVisualStyleBackColor = true;
			_btnCancel.Click += OnCancelClicked;
			// 
			// _btnSpanWholeVolume
			// 
			resources.ApplyResources(_btnSpanWholeVolume, "_btnSpanWholeVolume");
			_btnSpanWholeVolume.Name = "_btnSpanWholeVolume";
			_btnSpanWholeVolume.UseVisualStyleBackColor = true;
			_btnSpanWholeVolume.Click += OnSpanWholeVolumeClicked;
			// 
			// _optNumberOfImages
			// 
			resources.ApplyResources(_optNumberOfImages, "_optNumberOfImages");
			_optNumberOfImages.Name = "_optNumberOfImages";
			_optNumberOfImages.TabStop = true;
			_optNumberOfImages.UseVisualStyleBackColor = true;
			_optNumberOfImages.CheckedChanged += OnNumberOfImagesCheckedChanged;
			// 
			// _optSeriesIndex
			// 
			resources.ApplyResources(_optSeriesIndex, "_optSeriesIndex");
			_optSeriesIndex.Name = "_optSeriesIndex";
			_optSeriesIndex.TabStop = true;
			_optSeriesIndex.UseVisualStyleBackColor = true;
			_optSeriesIndex.CheckedChanged += OnSeriesIndexCheckedChanged;
			// 
			// label5
			// 
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// _txtSeriesIndex
			// 
			resources.ApplyResources(_txtSeriesIndex, "_txtSeriesIndex");
			_txtSeriesIndex.Name = "_txtSeriesIndex";
			// 
			// _txtNumberOfImages
			// 
			resources.ApplyResources(_txtNumberOfImages, "_txtNumberOfImages");
			_txtNumberOfImages.Name = "_txtNumberOfImages";
			// 
			// _txtSeriesExtent
			// 
			resources.ApplyResources(_txtSeriesExtent, "_txtSeriesExtent");
			_txtSeriesExtent.Name = "_txtSeriesExtent";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// _btnApply
			// 
			_btnApply.DialogResult = DialogResult.OK;
			resources.ApplyResources(_btnApply, "_btnApply");
			_btnApply.Name = "_btnApply";
			_btnApply.UseVisualStyleBackColor = true;
			_btnApply.Click += OnApplyClicked;
			// 
			// _optCineBounce
			// 
			resources.ApplyResources(_optCineBounce, "_optCineBounce");
			_optCineBounce.Name = "_optCineBounce";
			_optCineBounce.TabStop = true;
			_optCineBounce.UseVisualStyleBackColor = true;
			_optCineBounce.CheckedChanged += OnCineBounceCheckedChanged;
			// 
			// _optCineLoop
			// 
			resources.ApplyResources(_optCineLoop, "_optCineLoop");
			_optCineLoop.Name = "_optCineLoop";
			_optCineLoop.TabStop = true;
			_optCineLoop.UseVisualStyleBackColor = true;
			_optCineLoop.CheckedChanged += OnCineLoopCheckedChanged;
			// 
			// _btnCapture
			// 
			resources.ApplyResources(_btnCapture, "_btnCapture");
			_btnCapture.Name = "_btnCapture";
			_btnCapture.UseVisualStyleBackColor = true;
			_btnCapture.Click += OnCaptureClicked;
			// 
			// _chkShowAdjustmentControls
			// 
			resources.ApplyResources(_chkShowAdjustmentControls, "_chkShowAdjustmentControls");
			_chkShowAdjustmentControls.Name = "_chkShowAdjustmentControls";
			_chkShowAdjustmentControls.UseVisualStyleBackColor = true;
			_chkShowAdjustmentControls.CheckedChanged += OnShowAdjustmentControlsCheckedChanged;
			// 
			// _tbSpeed
			// 
			resources.ApplyResources(_tbSpeed, "_tbSpeed");
			_tbSpeed.Maximum = 100;
			_tbSpeed.MaximumSize = new System.Drawing.Size(300, 15);
			_tbSpeed.Name = "_tbSpeed";
			_tbSpeed.TickFrequency = 2;
			_tbSpeed.Value = 1;
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// _lblCineSpeed
			// 
			resources.ApplyResources(_lblCineSpeed, "_lblCineSpeed");
			_lblCineSpeed.Name = "_lblCineSpeed";
			// 
			// CineDialog
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(_lblCineSpeed);
			Controls.Add(label2);
			Controls.Add(_tbSpeed);
			Controls.Add(_chkShowAdjustmentControls);
			Controls.Add(_btnCapture);
			Controls.Add(groupBox1);
			Controls.Add(_optCineLoop);
			Controls.Add(_btnJumpLast);
			Controls.Add(_optCineBounce);
			Controls.Add(_btnPlayForward);
			Controls.Add(_btnStop);
			Controls.Add(_btnPlayBackward);
			Controls.Add(_btnJumpFirst);
			Controls.Add(_btnDone);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CineDialog";
			Opacity = 0.95;
			ShowIcon = false;
			ShowInTaskbar = false;
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			((ISupportInitialize)_tbSpeed).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
