/*
 * Display model for one measurement label, optionally shown as a numerator over a denominator such
 * as systolic over diastolic. It wraps MeasurementData objects and keeps the display name and
 * units apart from them. It raises DataChangedEvent when the display text or values change. Call
 * SetModel, and SetDenominatorModel for two-part labels, before reading Value or calling SetValue,
 * since both read the stored data.
 */
using System;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing.Models.ECG
{
    public class MeasurementLabelModel
    {

        #region Fields
        private MeasurementData _measurementData;
        private MeasurementData _denominatorMeasurementData;
        public bool HasDenominator;
        public bool NumeratorAltered;
        public bool DenominatorAltered;
        /// <summary>
        /// FireDataChangedEvent invokes this with the label as sender. It is a plain field, so
        /// handlers attach with += directly.
        /// </summary>
        public EventHandler DataChangedEvent;
        #endregion

        #region Ctor

        public MeasurementLabelModel()
        {
        }
        #endregion

        #region Properties
        public MeasurementData MeasurementData
        {
            get { return _measurementData; }
            set { _measurementData = value; }
        }

        public MeasurementData DenominatorMeasurementData
        {
            get { return _denominatorMeasurementData; }
            set { _denominatorMeasurementData = value; }
        }

        public string DisplayUnits { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// Default value to display -- could be unitialized
        /// </summary>
        public double Value
        {
            get
            {
                return _measurementData.Value;
            }
        }

        public string NumeratorDisplayName { get; private set; }

        public string DenominatorDisplayName { get; private set; }

        /// <summary>
        /// Default denominator -- could be unitialized
        /// </summary>
        public double DenominatorValue
        {
            get
            {
                return _denominatorMeasurementData.Value;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// The first call fills DisplayName and DisplayUnits from the data. Once they are set,
        /// later calls keep them and write them into data that lacks a name or unit. E.g. for a
        /// label named VHR given data with an empty Name, the data's Name becomes VHR. Always
        /// raises DataChangedEvent.
        /// </summary>
        public void SetModel(MeasurementData measurementData)
        {
            _measurementData = measurementData;
            // If the defualt name isn't set, set it from the XML
            if (string.IsNullOrEmpty(DisplayName))
            {
                DisplayName = _measurementData.Name;
            }
            else if (string.IsNullOrEmpty(measurementData.Name))
            {
                _measurementData.Name = DisplayName;
            }
            // If the defualt units isn't set, set it from the XML
            if (string.IsNullOrEmpty(DisplayUnits))
            {
                DisplayUnits = _measurementData.Units;
            }
            else if (string.IsNullOrEmpty(measurementData.Units))
            {
                _measurementData.Units = DisplayUnits;
            }

            FireDataChangedEvent();
        }

        /// <summary>
        /// Follows the SetModel name rule for the denominator, with no unit handling. Also marks
        /// the label as two-part and raises DataChangedEvent.
        /// </summary>
        public void SetDenominatorModel(MeasurementData denominator)
        {
            _denominatorMeasurementData = denominator;
            // If the defualt name isn't set, set it from the XML
            if (string.IsNullOrEmpty(DenominatorDisplayName))
            {
                DenominatorDisplayName = _denominatorMeasurementData.Name;
            }
            else if (string.IsNullOrEmpty(_denominatorMeasurementData.Name))
            {
                _denominatorMeasurementData.Name = DenominatorDisplayName;
            }

            // If the denominatorMeasurement is configured we have a denominator in the control
            HasDenominator = true;

            FireDataChangedEvent();
        }

        public void SetDisplayName(string name)
        {
            if (DisplayName != name)
            {
                DisplayName = name;
                FireDataChangedEvent();
            }
        }

        /// <summary>
        /// Unlike SetDisplayName and SetDisplayUnits, this and SetDenominatorDisplayName change the
        /// name without raising DataChangedEvent.
        /// </summary>
        public void SetNumeratorDisplayName(string name)
        {
            if (NumeratorDisplayName != name)
            {
                NumeratorDisplayName = name;
            }
        }

        public void SetDenominatorDisplayName(string name)
        {
            if (DenominatorDisplayName != name)
            {
                DenominatorDisplayName = name;
            }
        }

        /// <summary>
        /// IsNumerator picks the numerator or denominator data. A write happens when isSet is false
        /// or the value differs, so unset data still records a value equal to its current one. Each
        /// write sets the matching Altered flag and raises DataChangedEvent. Repeating an already
        /// set value does nothing.
        /// </summary>
        public void SetValue(double value, bool IsNumerator = true)
        {
            if (IsNumerator)
            {
                if (!_measurementData.isSet ||
                Value != value)
                {
                    _measurementData.Value = value;
                    NumeratorAltered = true;
                    FireDataChangedEvent();
                }
            }
            else
            {
                if (!_denominatorMeasurementData.isSet ||
                DenominatorValue != value)
                {
                    _denominatorMeasurementData.Value = value;
                    DenominatorAltered = true;
                    FireDataChangedEvent();
                }
            }

        }

        public void SetDisplayUnits(string units)
        {
            if (DisplayUnits != units)
            {
                DisplayUnits = units;
                FireDataChangedEvent();
            }
        }
        #endregion
        #region helper Methods
        #region PropertyChanged events

        private void FireDataChangedEvent()
        {
            if (DataChangedEvent != null)
                DataChangedEvent(this, new EventArgs());
        }
        #endregion
        #endregion

       
    }
}
