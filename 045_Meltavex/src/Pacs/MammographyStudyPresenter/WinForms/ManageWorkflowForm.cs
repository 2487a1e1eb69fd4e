using System;
using System.Linq;
using System.Windows.Forms;

using Meltavex.Pacs.MammographyStudyPresenter.ViewModels;

namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
    using Meltavex.Applications.PacsViewer;

    /// <summary>
    /// Summary description for ManageWorkflowForm.
    /// </summary>
    internal sealed class ManageWorkflowForm : Form
	{
        #region Fields

        /// <summary>
        /// The data context this form is using for display.
        /// </summary>
        private ManageWorkflowFormViewModel _dataContext;

        /// <summary>
        /// The OK button.
        /// </summary>
        private Button _btnOk;

        /// <summary>
        /// The panel holding the form's controls at the bottom.
        /// </summary>
        private Panel _controlPanel;

        /// <summary>
        /// The control showing the workflow sequence.
        /// </summary>
        private WorkflowSequenceControl _ctrlWorkflowSequence;

        /// <summary>
        /// The control editing the hanging protocol sequence.
        /// </summary>
        private HangingProtocolSequenceEditControl _ctrlEditSequence;

        /// <summary>
        /// The check box for skipping hanging protocols with missing content.
        /// </summary>
        private CheckBox _chkSkipHangingProtocolsMissingContent;

        /// <summary>
        /// The preview of the selected hanging protocol.
        /// </summary>
        private HangingProtocolPreviewControl _hpPreviewControl;

        #endregion Fields

        #region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public ManageWorkflowForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Hook events
			_chkSkipHangingProtocolsMissingContent.CheckedChanged += OnChkSkipHangingProtocolsMissingContentCheckedChanged;
		}

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets and sets the DataContext property.
        /// </summary>
        public ManageWorkflowFormViewModel DataContext
        {
            get { return _dataContext; }
            set
            {
                // Assigning the same view model again leaves the form untouched, so the first
                // protocol is not reselected and the check box is not reset.
                if (value == _dataContext)
                    return;

                if (_dataContext != null)
                {
                    DeinitialzeDataContext(_dataContext);
                }

                if ((_dataContext = value) != null)
                {
                    InitializeDataContext(_dataContext);
                }
            }
        }

        #endregion Public Properties

        #region Event Handlers

        /// <summary>
        /// Event called when a property on the HangingProtocolSequenceViewModel changes.
        /// </summary>
        /// <param name="sender">The HangingProtocolSequenceViewModel.</param>
        /// <param name="e">The EventArgs data for this event.</param>
        private void OnHangingProtocolSequenceViewModelPropertyChangedChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedHangingProtocol":
                {
                    // The preview follows the selection, and a null selection empties it.
                    _hpPreviewControl.DataContext = DataContext.HangingProtocolSequence.SelectedHangingProtocol;
                    break;
                }
            }
        }

        /// <summary>
        /// Event called when the flag for skipping hanging protocols with missing content changes.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">A EventArgs instance.</param>
        private void OnChkSkipHangingProtocolsMissingContentCheckedChanged(object sender, System.EventArgs e)
        {
            // A check box change while no DataContext is set is not stored anywhere.
            var handler = DataContext;
            if (handler != null)
            {
                // Set the property value to match the state of the check box
                handler.SkipHangingProtocolsWithMissingContent = _chkSkipHangingProtocolsMissingContent.Checked;
            }
        }

        /// <summary>
        /// Event called when the OK button is clicked.
        /// </summary>
        /// <param name="sender">The button.</param>
        /// <param name="e">A EventArgs instance.</param>
        private void OnBtnOkClicked(object sender, System.EventArgs e)
        {
            // The block only applies while skipping is checked. It stops OK when the 3D-breast
            // protocol, matched by its localized name, is enabled and numbered 1.
            if (_chkSkipHangingProtocolsMissingContent.Checked)
            {
                // Find the tomo HP. If it is the first one - show a warning/error message, otherwise proceed
                var tomoHp = DataContext.HangingProtocolSequence.EnabledHangingProtocols.FirstOrDefault(hp => (hp.Name == Strings.MammographyTomosynthesisHangingProtocolName) && (hp.Number == 1));

                // When the block applies, the form stays open and the user must reorder the
                // protocols, disable that one, or uncheck skipping.
                if (tomoHp != null)
                {
                    System.Windows.Forms.MessageBox.Show(this, string.Format(Strings.HPLayoutTomoSequenceWarning, Strings.HPLayoutSkipEmptyContent), Strings.ManageWorkflowForm_Invalid_Settings, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return; // Do not allow to continue
                }
            }

            Close();
        }

        #endregion Event Handlers

        #region Methods

        /// <summary>
        /// Performs any tasks needed after the DataContext has been set.
        /// </summary>
        /// <param name="dataContext">The data context being initialized.</param>
        private void InitializeDataContext(ManageWorkflowFormViewModel dataContext)
        {
            // Forms title name
            Text = dataContext.Name;

            // If any hanging protocols are enabled. Select the first one
            var enabledHps = dataContext.HangingProtocolSequence.EnabledHangingProtocols.OrderBy(o => o.Number);

            // With no enabled protocols, nothing is selected and the preview starts empty.
            if (enabledHps.Count() > 0)
            {
                // The lowest-numbered enabled protocol is selected before the child controls are
                // bound, so the preview below can show it right away.
                enabledHps.ElementAt(0).IsSelected = true;
            }

            // Hanging Protocols with missing content or sub windows flag
            _chkSkipHangingProtocolsMissingContent.Checked = dataContext.SkipHangingProtocolsWithMissingContent;

            // Subcontrol data contexts
            _ctrlWorkflowSequence.DataContext = dataContext.HangingProtocolSequence;
            _ctrlEditSequence.DataContext = dataContext.HangingProtocolSequence;
            // This call sets the starting preview, and later selection changes come through the
            // PropertyChanged handler hooked below.
            _hpPreviewControl.DataContext = dataContext.HangingProtocolSequence.SelectedHangingProtocol;

            // Events
            dataContext.HangingProtocolSequence.PropertyChanged += OnHangingProtocolSequenceViewModelPropertyChangedChanged;
        }

        /// <summary>
        /// Performs any tasks needed when the DataContext is being removed.
        /// </summary>
        /// <param name="dataContext">The data context being deinitialized.</param>
        private void DeinitialzeDataContext(ManageWorkflowFormViewModel dataContext)
        {
            // Forms title name
            Text = string.Empty;

            // Hanging Protocols with missing content or sub windows flag
            _chkSkipHangingProtocolsMissingContent.Checked = false;

            // Subcontrol data contexts
            dataContext.HangingProtocolSequence.PropertyChanged -= OnHangingProtocolSequenceViewModelPropertyChangedChanged;
            // The handler is removed before the child contexts are cleared, so clearing them
            // cannot trigger a preview update against the old view model.
            _ctrlWorkflowSequence.DataContext = null;
            _ctrlEditSequence.DataContext = null;
            _hpPreviewControl.DataContext = null;
        }

        #endregion Methods

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageWorkflowForm));
            this._controlPanel = new System.Windows.Forms.Panel();
            this._chkSkipHangingProtocolsMissingContent = new System.Windows.Forms.CheckBox();
            this._btnOk = new System.Windows.Forms.Button();
            this._ctrlEditSequence = new HangingProtocolSequenceEditControl();
            this._ctrlWorkflowSequence = new WorkflowSequenceControl();
            this._hpPreviewControl = new HangingProtocolPreviewControl();
            this._controlPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _controlPanel
            // 
            this._controlPanel.BackColor = System.Drawing.Color.DimGray;
            this._controlPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._controlPanel.Controls.Add(this._chkSkipHangingProtocolsMissingContent);
            this._controlPanel.Controls.Add(this._btnOk);
            this._controlPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._controlPanel.Location = new System.Drawing.Point(0, 642);
            this._controlPanel.Name = "_controlPanel";
            this._controlPanel.Size = new System.Drawing.Size(1123, 33);
            this._controlPanel.TabIndex = 0;
            // 
            // _chkSkipHangingProtocolsMissingContent
            // 
            this._chkSkipHangingProtocolsMissingContent.AutoSize = true;
            this._chkSkipHangingProtocolsMissingContent.Location = new System.Drawing.Point(12, 8);
            this._chkSkipHangingProtocolsMissingContent.Name = "_chkSkipHangingProtocolsMissingContent";
            this._chkSkipHangingProtocolsMissingContent.Size = new System.Drawing.Size(277, 21);
            this._chkSkipHangingProtocolsMissingContent.TabIndex = 1;
            this._chkSkipHangingProtocolsMissingContent.Text = Strings.HPLayoutSkipEmptyContent;
            this._chkSkipHangingProtocolsMissingContent.UseVisualStyleBackColor = true;
            // 
            // _btnOk
            // 
            this._btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btnOk.Location = new System.Drawing.Point(1043, 4);
            this._btnOk.Name = "_btnOk";
            this._btnOk.Size = new System.Drawing.Size(75, 23);
            this._btnOk.TabIndex = 0;
            this._btnOk.Text = "OK";
            this._btnOk.UseVisualStyleBackColor = true;
            this._btnOk.Click += OnBtnOkClicked;
            // 
            // _ctrlEditSequence
            // 
            this._ctrlEditSequence.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._ctrlEditSequence.DataContext = null;
            this._ctrlEditSequence.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ctrlEditSequence.Location = new System.Drawing.Point(0, 27);
            this._ctrlEditSequence.Name = "_ctrlEditSequence";
            this._ctrlEditSequence.Padding = new System.Windows.Forms.Padding(3);
            this._ctrlEditSequence.Size = new System.Drawing.Size(1123, 465);
            this._ctrlEditSequence.TabIndex = 4;
            // 
            // _ctrlWorkflowSequence
            // 
            this._ctrlWorkflowSequence.AutoSize = true;
            this._ctrlWorkflowSequence.BackColor = System.Drawing.Color.CadetBlue;
            this._ctrlWorkflowSequence.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._ctrlWorkflowSequence.DataContext = null;
            this._ctrlWorkflowSequence.Dock = System.Windows.Forms.DockStyle.Top;
            this._ctrlWorkflowSequence.Location = new System.Drawing.Point(0, 0);
            this._ctrlWorkflowSequence.Name = "_ctrlWorkflowSequence";
            this._ctrlWorkflowSequence.Padding = new System.Windows.Forms.Padding(3);
            this._ctrlWorkflowSequence.Size = new System.Drawing.Size(1123, 27);
            this._ctrlWorkflowSequence.TabIndex = 3;
            // 
            // _hpPreviewControl
            // 
            this._hpPreviewControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._hpPreviewControl.DataContext = null;
            this._hpPreviewControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._hpPreviewControl.Location = new System.Drawing.Point(0, 492);
            this._hpPreviewControl.Name = "_hpPreviewControl";
            this._hpPreviewControl.Size = new System.Drawing.Size(1123, 150);
            this._hpPreviewControl.TabIndex = 2;
            // 
            // ManageWorkflowForm
            // 
            this.ClientSize = new System.Drawing.Size(1123, 675);
            this.ControlBox = false;
            this.Controls.Add(this._ctrlEditSequence);
            this.Controls.Add(this._ctrlWorkflowSequence);
            this.Controls.Add(this._hpPreviewControl);
            this.Controls.Add(this._controlPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManageWorkflowForm";
            this._controlPanel.ResumeLayout(false);
            this._controlPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
	}
}
