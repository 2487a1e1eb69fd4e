/*
 * Binds fourteen EditableMeasurement fields, laid out in a four-row grid by the designer part, to
 * the sub-models of a MeasurementControlModel, and lets the user commit or abandon their edits.
 * SetupLabels must run before AttachEdits, because the designer leaves every MeasurementModel null
 * and the failure path of AttachEdits reads it. OK pushes each field's value back through
 * AttachValue, lists the fields that failed in one message box, and raises DoneEditing. Cancel
 * raises DoneEditing without pushing anything. The EditableMeasurements list is filled only by
 * SetupLabels.
 */
namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    using Meltavex.PACS.Graphics.Drawing.Models.ECG;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    public partial class ECGEditableMeasurementControl : UserControl
    {
        public ECGEditableMeasurementControl()
        {
            this.InitializeComponent();
            // Replaces the designer's placeholder text "edit" on both buttons with localized
            // strings, so this must come after InitializeComponent.
            _OK_Button.Text = Strings.OK;
            _Cancel_Button.Text = Strings.Cancel;
        }

        public void SetupLabels(MeasurementControlModel model)
        {
            // Clearing first keeps the list at exactly fourteen entries if SetupLabels is called
            // again for a new model. The order added matches the order used by AttachEdits and
            // UpdateText.
            EditableMeasurements.Clear();
            EditableMeasurements.Add(_VHR_Label);
            EditableMeasurements.Add(_AHR_Label);
            EditableMeasurements.Add(_systolic_Label);
            EditableMeasurements.Add(_diastolic_Label);
            EditableMeasurements.Add(_PAxis_Label);
            EditableMeasurements.Add(_QRSAxis_Label);
            EditableMeasurements.Add(_TAxis_Label);
            EditableMeasurements.Add(_RR_Label);
            EditableMeasurements.Add(_PR_Label);
            EditableMeasurements.Add(_PP_Label);
            EditableMeasurements.Add(_QRS_Label);
            EditableMeasurements.Add(_QT_Label);
            EditableMeasurements.Add(_QTc_Label);
            EditableMeasurements.Add(_P_Label);

            _VHR_Label.SetModel(model._VHR_Model, false);
            _AHR_Label.SetModel(model._AHR_Model, false);
            // Systolic and diastolic share the blood-pressure model. The true flag on the
            // diastolic field matches AttachEdits reporting diastolic by DenominatorDisplayName
            // and systolic by NumeratorDisplayName.
            _systolic_Label.SetModel(model._BP_Model, false);
            _diastolic_Label.SetModel(model._BP_Model, true);
            _PAxis_Label.SetModel(model._PAxis_Model, false);
            _QRSAxis_Label.SetModel(model._QRSAxis_Model, false);
            _TAxis_Label.SetModel(model._TAxis_Model, false);
            _RR_Label.SetModel(model._RR_Model, false);
            _PR_Label.SetModel(model._PR_Model, false);
            _PP_Label.SetModel(model._PP_Model, false);
            _QRS_Label.SetModel(model._QRS_Model, false);
            _QT_Label.SetModel(model._QT_Model, false);
            _QTc_Label.SetModel(model._QTc_Model, false);
            _P_Label.SetModel(model._P_Model, false);
        }

        private void _CancelButton_Click(object sender, EventArgs e)
        {
            // Ends the edit session without calling AttachValue on any field, so edited text is
            // not attached to the models.
            if (this.DoneEditing != null)
                this.DoneEditing(this, new EventArgs());
        }

        private void _OK_Button_Click(object sender, EventArgs e)
        {
            this.AttachEdits();

            if (this.DoneEditing != null)
                this.DoneEditing(this, new EventArgs());
        }

        /// <summary>
        /// Every field is attempted even after a failure, so one bad entry does not block the
        /// others. Example: if the QT and P fields fail, the message lists their two display names
        /// joined by a comma and a space.
        /// </summary>
        public void AttachEdits()
        {
            List<string> failedToAttach = new List<string>();
            if (!_VHR_Label.AttachValue())
                failedToAttach.Add(_VHR_Label.MeasurementModel.DisplayName);
            if (!_AHR_Label.AttachValue())
                failedToAttach.Add(_AHR_Label.MeasurementModel.DisplayName);
            if (!_systolic_Label.AttachValue())
                failedToAttach.Add(_systolic_Label.MeasurementModel.NumeratorDisplayName);
            if (!_diastolic_Label.AttachValue())
                failedToAttach.Add(_diastolic_Label.MeasurementModel.DenominatorDisplayName);
            if (!_PAxis_Label.AttachValue())
                failedToAttach.Add(_PAxis_Label.MeasurementModel.DisplayName);
            if (!_QRSAxis_Label.AttachValue())
                failedToAttach.Add(_QRSAxis_Label.MeasurementModel.DisplayName);
            if (!_TAxis_Label.AttachValue())
                failedToAttach.Add(_TAxis_Label.MeasurementModel.DisplayName);
            if (!_RR_Label.AttachValue())
                failedToAttach.Add(_RR_Label.MeasurementModel.DisplayName);
            if (!_PR_Label.AttachValue())
                failedToAttach.Add(_PR_Label.MeasurementModel.DisplayName);
            if (!_PP_Label.AttachValue())
                failedToAttach.Add(_PP_Label.MeasurementModel.DisplayName);
            if (!_QRS_Label.AttachValue())
                failedToAttach.Add(_QRS_Label.MeasurementModel.DisplayName);
            if (!_QT_Label.AttachValue())
                failedToAttach.Add(_QT_Label.MeasurementModel.DisplayName);
            if (!_QTc_Label.AttachValue())
                failedToAttach.Add(_QTc_Label.MeasurementModel.DisplayName);
            if (!_P_Label.AttachValue())
                failedToAttach.Add(_P_Label.MeasurementModel.DisplayName);

            // MessageBox.Show blocks until the user dismisses it, so DoneEditing listeners run
            // only after that.
            if (failedToAttach.Count > 0)
                MessageBox.Show(string.Join(", ", failedToAttach.ToArray()), Strings.InputsFormattedIncorrectly);

            if (this.DoneEditing != null)
                this.DoneEditing(this, new EventArgs());
        }

        /// <summary>
        /// Asks each field to refresh its displayed text, in the same order as SetupLabels.
        /// </summary>
        public void UpdateText()
        {
            _VHR_Label.UpdateText();
            _AHR_Label.UpdateText();
            _systolic_Label.UpdateText();
            _diastolic_Label.UpdateText();
            _PAxis_Label.UpdateText();
            _QRSAxis_Label.UpdateText();
            _TAxis_Label.UpdateText();
            _RR_Label.UpdateText();
            _PR_Label.UpdateText();
            _PP_Label.UpdateText();
            _QRS_Label.UpdateText();
            _QT_Label.UpdateText();
            _QTc_Label.UpdateText();
            _P_Label.UpdateText();
        }
    }
}
