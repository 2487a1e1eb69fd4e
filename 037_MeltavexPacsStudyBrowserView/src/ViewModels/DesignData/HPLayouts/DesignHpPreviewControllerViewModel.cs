/*
 * Subclasses HpPreviewControllerViewModel with a fixed pair of visibilities: the series/study view
 * is Hidden and the mammography view is Visible, both set in the constructor.
 */
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.HPLayouts
{
    public class DesignHpPreviewControllerViewModel : HpPreviewControllerViewModel
    {
        public DesignHpPreviewControllerViewModel()
        {
            HpSeriesStudyVisibility = Visibility.Hidden;
            HpMammographyVisibility = Visibility.Visible;
        }
    }
}
