/*
 * Backs the fMRI result window, which has a threshold slider in tenths of a T unit, the history
 * file path and the series description. It also provides actions that add the current result to a
 * history file or show history and statistics side by side. Unlike the comparison view model, it
 * keeps no image or scene references: thresholding, history storage, the scene and the container
 * all come from FmriHelper.DefaultInstance. That shared instance must therefore hold a result
 * before InitSliderRange is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.ImageLoader;
using Meltavex.PACS.Graphics.Drawing.Wpf;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
    internal class FmriResultViewModel : ViewModelBase
    {
        #region Private variables
        /// <summary>
        /// _tValueReset stays 0 until InitSliderRange accepts a threshold, so calling
        /// ResetThreshold before then sets the current value to 0.
        /// </summary>
        private double _tValueMin;
        private double _tValueMax;
        private double _tValueCur;
        private double _tValueReset;

        #endregion
        #region Public properties

        public double TValueMin
        {
            get { return _tValueMin; }
            set { _tValueMin = value; OnPropertyChanged("TValueMin"); OnPropertyChanged("TValueMin_SliderConverted"); }
        }
        public double TValueMax
        {
            get { return _tValueMax; }
            set { _tValueMax = value; OnPropertyChanged("TValueMax"); OnPropertyChanged("TValueMax_SliderConverted"); }
        }
        public double TValueCur
        {
            get { return _tValueCur; }
            set { _tValueCur = value; OnPropertyChanged("TValueCur"); OnPropertyChanged("TValueCur_SliderConverted"); }
        }

        /// <summary>
        /// Uses the same tenths conversion as the slider: 7.25 reads as 72, and 72 written back
        /// gives 7.2.
        /// </summary>
        public int TValueCur_SliderConverted
        {
            get { return (int)(TValueCur * 10); }
            set { TValueCur = value / 10.0; }
        }
        public int TValueMin_SliderConverted
        {
            get { return (int)(TValueMin * 10); }
            private set { }
        }
        public int TValueMax_SliderConverted
        {
            get { return (int)(TValueMax * 10); }
            private set { }
        }
        public int SliderTickFrequency { get; private set; }

        /// <summary>
        /// Reads through to the helper's parameters and shows N/A when none are loaded. The setter
        /// stores the path via UpdateHistoryFilePath, so the getter reflects whatever that call
        /// keeps.
        /// </summary>
        public string HistoryFilePath 
        {
            get 
            {
                if (FmriHelper.DefaultInstance.FmriPars == null)
                    return "N/A";
                return FmriHelper.DefaultInstance.FmriPars.HistoryFilePath; 
            }
            set
            {
                FmriHelper.DefaultInstance.UpdateHistoryFilePath(value);
                OnPropertyChanged("HistoryFilePath");
            }
        }

        /// <summary>
        /// Read-only; shows N/A when the helper has no metadata.
        /// </summary>
        public string SeriesDescription
        {
            get
            { 
                if (FmriHelper.DefaultInstance.FmriMeta == null)
                    return "N/A";
                return FmriHelper.DefaultInstance.FmriMeta.SeriesDescription;
            }
        }
        #endregion

       public FmriResultViewModel()
        {
            // default values
            TValueMin = 0.0;
            TValueMax = 15.0;
            TValueCur = 4.6;
        }

        /// <summary>
        /// Make sure the thrshVal value is within the range of [min, max]
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="thrshVal"></param>
        public void InitSliderRange(double min, double max, double thrshVal)
        {
            // An out-of-range threshold leaves every value untouched, including the reset value of
            // 0 and the tick frequency.
            if (thrshVal >= min && thrshVal <= max)
            {
                TValueMin = min;
                TValueMax = max;
                TValueCur = thrshVal;

                // save the default value
                _tValueReset = thrshVal;

                SliderTickFrequency = 10;
            }
        }

        public void ResetThreshold()
        {
            TValueCur = _tValueReset;
        }

        /// <summary>
        /// The shared helper does all the thresholding, and no state of this view model changes.
        /// </summary>
        public void ApplyNewThreshold(double newThreshold)
        {
            FmriHelper.DefaultInstance.ApplyNewThreshold(newThreshold);
        }

        public void InitSliderRange()
        {
            double max = FmriHelper.DefaultInstance.FmriResult.Max;
            double min = FmriHelper.DefaultInstance.FmriResult.Min;
            double thres = FmriHelper.DefaultInstance.FmriResult.ThresholdStats;
            InitSliderRange(min, max, thres);
        }
        /// <summary>
        /// add current result as one history datum: Threshold mask
        /// </summary>
        public void AddStatsToHistory()
        {
            // Gets an array from LoadHistoryFile and hands it to SaveStatsToHistory. No exception
            // is caught here, so the window's handler decides what message to show.
            double[] thresholdedStats = FmriHelper.DefaultInstance.LoadHistoryFile();
            FmriHelper.DefaultInstance.SaveStatsToHistory(thresholdedStats);
        }

        public void VisualizeHistory()
        {
            SceneModel scene = FmriHelper.DefaultInstance.Scene;
            // The T1 template path is built under the machine-wide application data folder, in
            // Meltavex\FMRI.
            string myT1FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                        "Meltavex", "FMRI", "template-t1.tex");
            var fusionList_history = new List<IImageLoader>();
            // Each list pairs the template with one other image. If a load throws, the list keeps
            // only what was added before it, so a failed history mean load leaves just the
            // template in the list.
            try
            {
                fusionList_history.Add(PatternLoader.TexFile(myT1FilePath));
                fusionList_history.Add(PatternLoader.TexFile(FmriHelper.DefaultInstance.FmriPars.HistoryMeanFilePath));
                
            }
            catch
            {
            }

            var fusionList_stats = new List<IImageLoader>();
            try
            {
                fusionList_stats.Add(PatternLoader.TexFile(myT1FilePath));
                fusionList_stats.Add(PatternLoader.TexFile(FmriHelper.Stats_MNI_Tex_FilePath));
            }
            catch
            {
            }
            
            // Show as a data fusion form.
            HistoryDataFusionForm fusion = new HistoryDataFusionForm(scene, fusionList_history, fusionList_stats);
            (FmriHelper.DefaultInstance.Container as DrawingContainerBase).TrackDialog(fusion);
            // The form is registered with the helper's container before it is shown without
            // blocking.
            fusion.Show();
        }
    }
}
