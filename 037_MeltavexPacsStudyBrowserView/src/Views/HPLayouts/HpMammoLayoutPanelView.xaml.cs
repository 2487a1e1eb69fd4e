/*
 * Hosts the row of mammo layout items and keeps their height in step with the grid's second row.
 * It creates its own view model when constructed. On each size change it stores the new height on
 * the panel view model, then copies it to every item view model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;
using Size = System.Drawing.Size;

namespace Meltavex.Pacs.StudyBrowserView.Views.HPLayouts
{
	/// <summary>
	/// Interaction logic for HpMammoLayoutPanelView.xaml
	/// </summary>
	public partial class HpMammoLayoutPanelView
	{
		public HpMammoLayoutPanelView()
		{
			InitializeComponent();

			DataContext = new HpMammoLayoutPanelViewModel();
		}

        public HpMammoLayoutPanelViewModel ViewModel => DataContext as HpMammoLayoutPanelViewModel;

		#region Event Handlers
		private void HpMammoItemsPanelSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The cast applies before the subtraction: a row height of 215.7 becomes 215, giving
			// 200.
			var currentImageHeight = (int)HpMammoItemsGridPanel.RowDefinitions[1].ActualHeight - 15;
			var currentImageWidth = HpMammoItemsGridPanel.ColumnDefinitions[0].ActualWidth;

			//resize all images
			ViewModel.HpMammoItemsPanelHeight = currentImageHeight;

			// The panel height is stored even when there are no items.
			if (ViewModel.HpMammoLayoutItemViewModels == null || !ViewModel.HpMammoLayoutItemViewModels.Any())
                return;

            var size = new Size(0, 0);

			foreach (var model in ViewModel.HpMammoLayoutItemViewModels)
			{
				model.HpMammoItemHeight = ViewModel.HpMammoItemsPanelHeight;
				size.Height = model.HpMammoItemHeight; 
				size.Width = model.HpMammoItemWidth;
			}
		}
		#endregion // Event Handlers
	}
}
