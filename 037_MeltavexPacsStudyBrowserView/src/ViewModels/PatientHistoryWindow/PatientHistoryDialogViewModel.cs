/*
 * Holds the colour and size settings and the visibility of a select-study message for the patient
 * history dialog; the message starts collapsed.
 */
namespace Meltavex.Pacs.StudyBrowserView.ViewModels.PatientHistoryWindow
{
    using System.Windows;

    using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
    using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;

    using Meltavex.Shared.Messaging;

    public class PatientHistoryDialogViewModel : NotifyPropertyObject
    {
        #region Properties

        private Visibility _selectStudyMessageVisibility;
        public Visibility SelectStudyMessageVisibility
        {
            get { return _selectStudyMessageVisibility; }
            set 
            {
                // Only a real change stores the value and raises PropertyChanged.
                if (_selectStudyMessageVisibility != value)
                {
                    _selectStudyMessageVisibility = value;
                    RaisePropertyChanged(() => SelectStudyMessageVisibility);
                }
            }
        }
        public CurrentColors CurrentColors { get; set; }

        public CurrentSizes CurrentSizes { get; set; }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public PatientHistoryDialogViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();
            // Visibility defaults to Visible, so this assignment changes the field and raises a
            // change notification during construction.
            SelectStudyMessageVisibility = Visibility.Collapsed;
        }
    }
}
