/*
 * Hosts the hanging-protocol layout panel with its own HPLayoutPanelViewModel and keeps the height
 * of every layout item in step with the grid size.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;
using System.Windows;
using System.Windows.Controls;

namespace Meltavex.Pacs.StudyBrowserView.Views.HPLayouts
{
    public partial class HPLayoutPanel : UserControl
    {
        public HPLayoutPanel()
        {
            InitializeComponent();
            DataContext = new HPLayoutPanelViewModel();
        }

        public HPLayoutPanelViewModel ViewModel
        {
            get
            {
                return DataContext as HPLayoutPanelViewModel;
            }
        }

        /// <summary>
        /// Takes the smaller of row 1's height minus 18 and column 0's width minus 25, truncated to
        /// int. For example, 200 and 150 give 182 and 125, so 125 goes to the panel and to each
        /// item.
        /// </summary>
        void HPItemGridPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            int heightValue = (int)HPItemGridPanel.RowDefinitions[1].ActualHeight - 18;
            int widthValue = (int)HPItemGridPanel.ColumnDefinitions[0].ActualWidth - 25;
            ViewModel.HpLayoutPanelHeight = heightValue < widthValue ? heightValue : widthValue;

            if (ViewModel.HpLayoutItemViewModels != null)
            {
                foreach (var hpLayoutItemViewModel in ViewModel.HpLayoutItemViewModels)
                {
                    hpLayoutItemViewModel.HpSeriesStudyItemHeight = ViewModel.HpLayoutPanelHeight;
                }
            }
        }
    }
}
