/*
 * Exposes only a size settings object, created in the constructor, for the study picker view to
 * bind to.
 */
namespace Meltavex.Pacs.StudyBrowserView.ViewModels.PopupWindows.SeriesPicker
{
    using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;

    using Meltavex.Shared.Messaging;

    public class StudyPickerViewModel : NotifyPropertyObject
    {
        #region Properties

        public CurrentSizes CurrentSizes { get; set; }

        #endregion

        public StudyPickerViewModel()
        {
            CurrentSizes = new CurrentSizes();
        }
    }
}
