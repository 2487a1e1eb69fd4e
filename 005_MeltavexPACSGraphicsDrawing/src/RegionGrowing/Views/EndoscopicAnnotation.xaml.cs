/*
 * Code-behind for a list of Bookmark items driven by the EndoscopicCameraController in
 * DataContext. Selecting an item or pressing on its panel sends the camera to that bookmark. The
 * delete button drops the selected bookmark from SceneModel synchronisation and from the bound
 * list, and dragging one bookmark panel onto another links the two through SceneModel.SetSync.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Meltavex.PACS.Graphics;
using System.Collections.Generic;
using Meltavex.PACS.Graphics.Drawing.Properties;
using System.Windows.Threading;

namespace Meltavex.PACS.Graphics.Drawing.RegionGrowing.Views
{
    public partial class EndoscopicAnnotation : System.Windows.Controls.UserControl
    {
        public EndoscopicAnnotation()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Removal works only when the bound source implements IList; otherwise the click does
            // nothing.
            var ml = PolypList.ItemsSource as System.Collections.IList;
            if (ml != null && PolypList.SelectedItem != null)
            {
                // Runs before the list removal, because removing the selected item clears the
                // selection and SelectedItem would no longer hold it.
                SceneModel.RemoveSync(PolypList.SelectedItem as Bookmark);
                ml.Remove(PolypList.SelectedValue);
            }
        }

        /// <summary>
        /// Does nothing unless DataContext is an EndoscopicCameraController; the bookmark may be
        /// null when the selection was cleared.
        /// </summary>
        private void GoToBookmark(Bookmark bookmark)
        {
            var model = DataContext as EndoscopicCameraController;
            if (model != null)
            {
                model.GoToBookmark(bookmark);
            }
        }

        private void PolypList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GoToBookmark(PolypList.SelectedItem as Bookmark);
        }

        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            GoToBookmark(PolypList.SelectedItem as Bookmark);
        }

        private void StackPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts on any move with the left button held, carrying the panel's
            // DataContext as the payload.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var panel = sender as StackPanel;
                DragDrop.DoDragDrop(panel, panel.DataContext, DragDropEffects.Link);
            }
        }

        private void StackPanel_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(Bookmark)))
            {
                var dataSource = (Bookmark)e.Data.GetData(typeof(Bookmark));
                // The target is the bookmark bound to the panel that received the drop.
                var dataTarget = (Bookmark)(sender as StackPanel).DataContext;
                SceneModel.SetSync(dataSource, dataTarget);
            }
        }

        private void StackPanel_DragOver(object sender, DragEventArgs e)
        {
            // Only Bookmark payloads show the link cursor, so other dragged data is refused.
            e.Effects = e.Data.GetDataPresent(typeof(Bookmark)) ? DragDropEffects.Link : DragDropEffects.None;
        }
    }
}
