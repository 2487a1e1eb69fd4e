/*
 * Carries the study text shown by the series picker, together with a fresh set of size settings.
 * The text can be replaced later, and bound views are notified of the change.
 */
namespace Meltavex.Pacs.StudyBrowserView.ViewModels.PopupWindows.SeriesPicker
{
    using Meltavex.Pacs.StudyBrowserView.Models.Studies;
    using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;

    using Meltavex.Shared.Messaging;

    public class SeriesPickerViewModel : NotifyPropertyObject
    {
        #region Members

        private string _studyInfo;

        #endregion

        #region Properties

        public string StudyInfo
        {
            get { return _studyInfo; }
            set 
            {
                if (_studyInfo != value)
                {
                    _studyInfo = value;
                    RaisePropertyChanged(() => StudyInfo);
                }
            }
        }

        public CurrentSizes CurrentSizes { get; set; }

        #endregion

        public SeriesPickerViewModel(string studyString)
        {
            CurrentSizes = new CurrentSizes();
            // Set through the property, so a non-null string raises a change notification even
            // during construction; a null string raises none.
            StudyInfo = studyString;
        }
    }
}
