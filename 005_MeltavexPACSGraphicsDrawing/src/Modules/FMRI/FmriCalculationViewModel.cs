/*
 * Holds the on/off choices for an fMRI calculation as bindable flags; each setter raises a change
 * notification under its property's name so bound controls update.
 */
using Meltavex.PACS.Graphics.Drawing.Wpf;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
    internal class FmriCalculationViewModel : ViewModelBase
    {
        #region Private variables

        /// <summary>
        /// Processing-step switches, all four of which the constructor turns on.
        /// </summary>
        private bool _doMotionCorrection;
        private bool _doSmoothing;
        private bool _doFixedMNIRegistration;
        private bool _doDeformableRegistration;
        private bool _previewOnScreen;

        /// <summary>
        /// Backs AddStatsToHistory and starts false, since the constructor does not set it.
        /// </summary>
        private bool _addStatsToHistory;

        private bool _isResultShown;
        #endregion

        #region Public properties

        public bool DoMotionCorrection
        {
            get { return _doMotionCorrection; }
            set { _doMotionCorrection = value; OnPropertyChanged("DoMotionCorrection"); }
        }
        public bool DoSmoothing
        {
            get { return _doSmoothing; }
            set { _doSmoothing = value; OnPropertyChanged("DoSmoothing"); }
        }
        public bool DoFixedMNIRegistration
        {
            get { return _doFixedMNIRegistration; }
            set { _doFixedMNIRegistration = value; OnPropertyChanged("DoFixedMNIRegistration"); }
        }
        public bool DoDeformableRegistration
        {
            get { return _doDeformableRegistration; }
            set { _doDeformableRegistration = value; OnPropertyChanged("DoDeformableRegistration"); }
        }

        public bool PreviewOnScreen
        {
            get { return _previewOnScreen; }
            set { _previewOnScreen = value; OnPropertyChanged("PreviewOnScreen"); }
        }

        /// <summary>
        /// add the stats image to history folder
        /// </summary>
        public bool AddStatsToHistory
        {
            get { return _addStatsToHistory; }
            set { _addStatsToHistory = value; OnPropertyChanged("AddStatsToHistory"); }
        }

        public bool IsResultShown
        {
            get { return _isResultShown; }
            set { _isResultShown = value; OnPropertyChanged("IsResultShown"); }
        }
        #endregion

       /// <summary>
       /// Enables motion correction, smoothing, fixed MNI registration and deformable registration,
       /// and marks no result as shown. PreviewOnScreen and AddStatsToHistory keep the bool default
       /// of false. Because the constructor assigns through the properties, each assignment raises
       /// a notification even before any binding exists.
       /// </summary>
       public FmriCalculationViewModel()
        {
            DoMotionCorrection = true;
            DoSmoothing = true;
            DoFixedMNIRegistration = true;
            DoDeformableRegistration = true;
            IsResultShown = false;
        }
    }
}
