/*
 * Shows one ECG's measurements as a grid of thirteen MeasurementLabel controls plus an edit
 * button. It also defines EditableMeasurement, a label, text box and units row that edits either
 * the numerator or the denominator of one MeasurementLabelModel. Until SetupLabels runs, each
 * label's model is null and its UpdateText leaves the text unchanged. After that, the labels
 * refresh themselves when their sub-models raise their change event. The edit button shows a
 * warning and then raises EditClicked, leaving the editing to the subscriber. An
 * EditableMeasurement is filled by UpdateText, written back by AttachValue, and queried through
 * IsAltered and GetAlteredModel.
 */
using Meltavex.PACS.Graphics.Drawing.Models.ECG;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    public partial class ECGMeasurementControl : UserControl
    {
        /// <summary>
        /// Public delegate field raised after the warning box closes; when it is null, a click only
        /// shows the warning.
        /// </summary>
        public EventHandler EditClicked;
        public bool EditEnabled
        {
            get { return _editButton.Enabled; }
            set { _editButton.Enabled = value; }
        }
        private MeasurementControlModel _model;

        /// <summary>
        /// Setting Model only stores the reference; unlike SetupLabels it does not rebind the
        /// labels, so they keep showing their previous sub-models.
        /// </summary>
        public MeasurementControlModel Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public ECGMeasurementControl()
        {
            InitializeComponent();
            _editButton.Text = Strings.Edit;
        }

        /// <summary>
        /// Stores the model and binds each label to its matching sub-model; each label's SetModel
        /// subscribes it to that sub-model's change event and renders its text at once.
        /// </summary>
        public void SetupLabels(MeasurementControlModel model)
        {
            _model = model;
            _VHR_Label.SetModel(model._VHR_Model);
            _AHR_Label.SetModel(model._AHR_Model);
            _BP_Label.SetModel(model._BP_Model);
            _PAxis_Label.SetModel(model._PAxis_Model);
            _QRSAxis_Label.SetModel(model._QRSAxis_Model);
            _TAxis_Label.SetModel(model._TAxis_Model);
            _RR_Label.SetModel(model._RR_Model);
            _PR_Label.SetModel(model._PR_Model);
            _PP_Label.SetModel(model._PP_Model);
            _QRS_Label.SetModel(model._QRS_Model);
            _QT_Label.SetModel(model._QT_Model);
            _QTc_Label.SetModel(model._QTc_Model);
            _P_Label.SetModel(model._P_Model);
        }

        public void SetLabelFont(Font font)
        {
            _VHR_Label.Font = font;
            _AHR_Label.Font = font;
            _BP_Label.Font = font;
            _PAxis_Label.Font = font;
            _QRSAxis_Label.Font = font;
            _TAxis_Label.Font = font;
            _RR_Label.Font = font;
            _PR_Label.Font = font;
            _PP_Label.Font = font;
            _QRS_Label.Font = font;
            _QT_Label.Font = font;
            _QTc_Label.Font = font;
            _P_Label.Font = font;
        }

        /// <summary>
        /// Re-renders every label from its current model; labels that have no model yet keep their
        /// text.
        /// </summary>
        public void UpdateText()
        {
            _VHR_Label.UpdateText();
            _AHR_Label.UpdateText();
            _BP_Label.UpdateText();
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

        private void _editButton_Click(object sender, EventArgs e)
        {
            // The message box is modal, so EditClicked fires only after the user dismisses it, and
            // nothing here lets the user cancel.
            MessageBox.Show("Alterations are permanent in the DICOM", Strings.Warning);
            if (EditClicked != null)
            {
                EditClicked(this, new EventArgs());
            }
        }

        /// <summary>
        /// Makes the control visible, hides the edit button so it is left out of the print, and
        /// applies the print font to the labels only.
        /// </summary>
        public void SetupForPrint(Font font)
        {
            this.Visible = true;
            _editButton.Visible = false;
            this.SetLabelFont(font);
        }

        /// <summary>
        /// Restores the button and the font; the control's own Visible flag, set to true by
        /// SetupForPrint, stays true.
        /// </summary>
        public void RecoverFromPrint(Font font)
        {
            _editButton.Visible = true;
            this.SetLabelFont(font);
        }
    }

    public partial class EditableMeasurement : UserControl
    {
        public MeasurementLabelModel MeasurementModel { get; set; }

        /// <summary>
        /// Holds the text box content from the first UpdateText call; later calls never overwrite
        /// it.
        /// </summary>
        private string originalString = null;
        /// <summary>
        /// Chooses which half of a two-part model this editor shows and writes.
        /// </summary>
        private bool _usingDenominator;

        public EditableMeasurement()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The flag and the model are assigned before UpdateText because it reads both to pick the
        /// value to show.
        /// </summary>
        public void SetModel(MeasurementLabelModel model,bool useDenominator = false)
        {
            _usingDenominator = useDenominator;
            this.MeasurementModel = model;
            UpdateText();
        }

        /// <summary>
        /// Returns false when the text is neither Strings.NotAvailable nor a valid double, or when
        /// it is NotAvailable while the targeted value is already set, so a set value cannot be
        /// cleared here. For example, "abc" returns false, NotAvailable over an unset value returns
        /// true and writes nothing, and "120" calls SetValue(120, ...) and returns true.
        /// </summary>
        public bool AttachValue()
        {
            double val = 0;
            bool noVal = _valueTextBox.Text.Equals(Strings.NotAvailable);
            if (!noVal && !double.TryParse(_valueTextBox.Text, out val))
            {
                return false; //invalid string entered
            }

            else
            {
                // The second SetValue argument picks the target: false writes the denominator and
                // true writes the numerator.
                if (MeasurementModel.HasDenominator && _usingDenominator)
                {
                    if (noVal && MeasurementModel.DenominatorMeasurementData.isSet)
                    { return false; }
                    else if(!noVal)
                    {
                        MeasurementModel.SetValue(val, false);
                    }
                }
                else
                {
                    if (noVal && this.MeasurementModel.MeasurementData.isSet)
                    { return false; }
                    else if (!noVal)
                        MeasurementModel.SetValue(val, true);
                }
                
            }
             return true;
        }

        /// <summary>
        /// Shows the denominator half, the numerator half of a two-part model, or a single value;
        /// an unset value shows Strings.NotAvailable, which AttachValue later reads as no value.
        /// </summary>
        public void UpdateText()
        {
            if (MeasurementModel.HasDenominator && _usingDenominator)
            {
                _valueLabel.Text = MeasurementModel.DenominatorDisplayName;
                if (MeasurementModel.DenominatorMeasurementData.isSet)
                {
                    _valueTextBox.Text = MeasurementModel.DenominatorValue.ToString();
                }
                else
                {
                    _valueTextBox.Text = Strings.NotAvailable;
                }
                _unitsLabel.Text = MeasurementModel.DenominatorMeasurementData.Units;
            }
            else if(MeasurementModel.HasDenominator)
            {
                _valueLabel.Text = MeasurementModel.NumeratorDisplayName;
                if (MeasurementModel.MeasurementData.isSet)
                {
                    _valueTextBox.Text = MeasurementModel.MeasurementData.Value.ToString();
                }
                else
                {
                    _valueTextBox.Text = Strings.NotAvailable;
                }
                _unitsLabel.Text = MeasurementModel.MeasurementData.Units;
            }
            else
            {
                _valueLabel.Text = MeasurementModel.DisplayName;
                if (MeasurementModel.MeasurementData.isSet)
                {
                    _valueTextBox.Text = MeasurementModel.Value.ToString();
                }
                else
                {
                    _valueTextBox.Text = Strings.NotAvailable;
                }
                _unitsLabel.Text = MeasurementModel.DisplayUnits;
            }

            if (originalString == null)
            {
                originalString = _valueTextBox.Text;
            }

        }

        /// <summary>
        /// True if either half of the model is altered, whichever half this editor shows.
        /// </summary>
        public bool IsAltered { get {
            if (MeasurementModel.NumeratorAltered || MeasurementModel.DenominatorAltered) { return true; }
            return false;
        } }

        /// <summary>
        /// A denominator editor returns denominator data only when that half was altered, while a
        /// numerator or single-value editor always returns numerator data, altered or not; every
        /// other case returns a default MeasurementData.
        /// </summary>
        public MeasurementData GetAlteredModel()
        {
            if (MeasurementModel.HasDenominator && _usingDenominator)
            {
                if (this.MeasurementModel.DenominatorAltered)
                {
                    return new MeasurementData(MeasurementModel.DenominatorMeasurementData.Name, MeasurementModel.DenominatorMeasurementData.Units, MeasurementModel.DenominatorValue);
                }
            }
            else
            {
                if (!_usingDenominator)
                {
                    return new MeasurementData(MeasurementModel.MeasurementData.Name, MeasurementModel.MeasurementData.Units, MeasurementModel.Value);
                }
            }
            return new MeasurementData();
        }

    }
}
