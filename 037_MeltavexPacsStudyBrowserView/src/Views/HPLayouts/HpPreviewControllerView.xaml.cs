/*
 * Loads its XAML, creates its own HpPreviewControllerViewModel as DataContext and exposes it
 * through ViewModel, which returns null if DataContext is later replaced with another type.
 */
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;

namespace Meltavex.Pacs.StudyBrowserView.Views.HPLayouts
{
    public partial class HpPreviewControllerView : UserControl
    {
        public HpPreviewControllerView()
        {
            InitializeComponent();
            DataContext = new HpPreviewControllerViewModel();
        }

        public HpPreviewControllerViewModel ViewModel
        {
            get
            {
                return DataContext as HpPreviewControllerViewModel;
            }
        }

    }
}
