/*
 * Label that renders one MeasurementLabelModel as text and renders it again whenever that model
 * raises DataChangedEvent.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Meltavex.PACS.Graphics.Drawing.Models.ECG;

namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    public partial class MeasurementLabel : Label
    {
        public MeasurementLabelModel MeasurementModel { get; set; }

        public MeasurementLabel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The model must not be null, since it is dereferenced at once; each call adds a handler
        /// to the given model's DataChangedEvent and then renders the text.
        /// </summary>
        public void SetModel(MeasurementLabelModel model)
        {
            MeasurementModel = model;
            MeasurementModel.DataChangedEvent += MeasurementDataChanged;
            UpdateText();
        }

        /// <summary>
        /// Needs SetModel to have run first, because it calls into MeasurementModel without a null
        /// check.
        /// </summary>
        public void SetDenominatorModel(MeasurementData model)
        {
            MeasurementModel.SetDenominatorModel(model);
            UpdateText();
        }

        private void MeasurementDataChanged(object sender, EventArgs e)
        {
            UpdateText();
        }

        /// <summary>
        /// With no model, the current text is kept. For example, name X, value 120, denominator 80
        /// and units u give "X:120/80 u".
        /// </summary>
        public void UpdateText()
        {
            if (MeasurementModel == null) { return; }

            string numeratorString = Strings.NotAvailable;
            string denominatorString = Strings.NotAvailable;
            if(MeasurementModel.MeasurementData.isSet)
            {
                numeratorString = MeasurementModel.Value.ToString();
            }

            if(MeasurementModel.DenominatorMeasurementData.isSet)
            {
                denominatorString = MeasurementModel.DenominatorValue.ToString();
            }

            if (MeasurementModel.HasDenominator)
            {
                // When both halves are unset, only the name and the NotAvailable text are shown;
                // the units argument is passed but never formatted.
                if (numeratorString.Equals(Strings.NotAvailable) && denominatorString.Equals(Strings.NotAvailable))
                {
                    Text = string.Format("{0}:{1}", MeasurementModel.DisplayName, numeratorString, MeasurementModel.DisplayUnits);
                }
                else
                {
                    Text = string.Format("{0}:{1}/{2} {3}", MeasurementModel.DisplayName, numeratorString, denominatorString, MeasurementModel.DisplayUnits);
                }
            }
            else
                Text = string.Format("{0}:{1} {2}", MeasurementModel.DisplayName, numeratorString, MeasurementModel.DisplayUnits);
        }
    }
}
