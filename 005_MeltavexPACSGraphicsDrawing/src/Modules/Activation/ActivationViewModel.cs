/*
 * Wraps one structure's patient activation and its population statistic for display, where either
 * source may be null. Getters fall back to empty or zero values when a source is missing. The
 * patient value, average and standard deviation feed StDevsFromAverage, which CurrentLocation maps
 * onto a 0–600 scale. A static table maps each FunctionalGroup to a HighlightColor, exposed
 * through Color, which GroupToColorConverter turns into a brush. Only IsSelected raises
 * PropertyChanged; every other property is read-only or a plain auto-property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;
using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation
{
    class ActivationViewModel : INotifyPropertyChanged
    {
        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Notifies only on a real change, so setting the same value again raises no event.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Structure lookups prefer _activation over _activationStatistic. The average and
        /// deviation come only from the statistic, and the patient value comes only from the
        /// activation.
        /// </summary>
        TestActivation _activation;
        TestActivationStatistic _activationStatistic;

        public ActivationViewModel(TestActivation activation, TestActivationStatistic activationStatistic)
        {
            _activation = activation;
            _activationStatistic = activationStatistic;
        }

        /// <summary>
        /// Taken from the activation when present, otherwise from the statistic, otherwise
        /// String.Empty when both are null.
        /// </summary>
        public string StructureName
        {
            get
            {
                string name = String.Empty;
                if (_activation != null)
                    name = _activation.Structure.Name;
                else if (_activationStatistic != null)
                    name = _activationStatistic.Structure.Name;
                return name;
            }
        }
        public double AverageActivation
        {
            get
            {
                double averageActivation = 0;
                if (_activationStatistic != null)
                    averageActivation = _activationStatistic.AverageActivation;
                return averageActivation;
            }
        }
        /// <summary>
        /// Zero when no statistic was supplied, which sends StDevsFromAverage down its fallback
        /// branch.
        /// </summary>
        public double ActivationStandardDeviation
        {
            get
            {
                double standardDev = 0;
                if (_activationStatistic != null)
                    standardDev = _activationStatistic.ActivationStandardDeviation;
                return standardDev;
            }
        }
        public double PatientActivation
        {
            get
            {
                double patientActivation = 0;
                if (_activation != null)
                    patientActivation = _activation.ActivationValue;
                return patientActivation;
            }
        }

        /// <summary>
        /// Z-score of the patient value. For example, patient 14, average 10 and deviation 2 give
        /// (14 - 10) / 2 = 2. When the deviation is zero, including when there is no statistic, it
        /// returns 1 instead of dividing.
        /// </summary>
        public double StDevsFromAverage
        {
            get
            {
                double val;
                if (this.ActivationStandardDeviation != 0)
                    val = (this.PatientActivation - this.AverageActivation) / this.ActivationStandardDeviation;
                else
                    val = 1;

                return val;
            }
        }
        /// <summary>
        /// Places the z-score on a 0–600 scale centred at 300, with 100 units per standard
        /// deviation: a z-score of 2 gives 500, and a deviation of zero gives the fallback 1, so
        /// 400. Results below 0 become -1 and results above 600 become 601. For example, -3.5 gives
        /// -50, which is returned as -1.
        /// </summary>
        public double CurrentLocation 
        { 
            get 
            {
                double nextVal = 300 + (StDevsFromAverage * 100);
                if (nextVal < 0)
                    return -1;
                if (nextVal > 600)
                    return 601;
                return nextVal; 
            } 
        }

        /// <summary>
        /// Same precedence as StructureName, but null when neither source exists.
        /// </summary>
        public VoiMap Structure
        {
            get
            {
                VoiMap structure = null;
                if (_activation != null)
                    structure = _activation.Structure;
                else if (_activationStatistic != null)
                    structure = _activationStatistic.Structure;
                return structure;
            }
        }

        /// <summary>
        /// Shared by all instances and filled once by the static constructor. Several groups
        /// deliberately share one color.
        /// </summary>
        static Dictionary<FunctionalGroup, HighlightColor> s_highlightColors;
        static ActivationViewModel()
        {
            s_highlightColors = new Dictionary<FunctionalGroup, HighlightColor>();

            s_highlightColors[FunctionalGroup.AttentionControl] = HighlightColor.White;
            s_highlightColors[FunctionalGroup.AttentionImpulseControl] = HighlightColor.White;

            s_highlightColors[FunctionalGroup.ComplexObjectRecognition] = HighlightColor.Red;
            s_highlightColors[FunctionalGroup.WordRetrieval] = HighlightColor.Red;

            s_highlightColors[FunctionalGroup.ExecutiveAttention] = HighlightColor.Magenta;
            s_highlightColors[FunctionalGroup.ExecutiveFunctioning] = HighlightColor.Magenta;

            s_highlightColors[FunctionalGroup.LanguageAndSpeechMotorSystems] = HighlightColor.Blue;
            s_highlightColors[FunctionalGroup.LeftFrontalLanguageAreas] = HighlightColor.Blue;
            s_highlightColors[FunctionalGroup.SubcorticalSensoryProcessing] = HighlightColor.Blue;

            s_highlightColors[FunctionalGroup.WorkingMemory] = HighlightColor.Yellow;
            s_highlightColors[FunctionalGroup.MemoryEncoding] = HighlightColor.Yellow;
            s_highlightColors[FunctionalGroup.VisualProcessing] = HighlightColor.Yellow;
            s_highlightColors[FunctionalGroup.VisualSearchAbilities] = HighlightColor.Yellow;

            s_highlightColors[FunctionalGroup.MotorControl] = HighlightColor.Cyan;
            s_highlightColors[FunctionalGroup.MotorResponse] = HighlightColor.Cyan;

            s_highlightColors[FunctionalGroup.PrimaryVisualProcessing] = HighlightColor.Green;
            s_highlightColors[FunctionalGroup.SpatialProcessing] = HighlightColor.Green;
        }

        /// <summary>
        /// Group, GroupPriority and GroupName are set by the caller and raise no change
        /// notification, so bindings only see values set before they read them.
        /// </summary>
        public FunctionalGroup Group { get; set; }
        public int GroupPriority { get; set; }
        /// <summary>
        /// Indexes the table directly, so a Group with no entry in the static constructor throws
        /// KeyNotFoundException.
        /// </summary>
        public HighlightColor Color
        {
            get { return s_highlightColors[this.Group]; }
        }

        public String GroupName { get; set; }

        // PROPERTY CHANGED
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
