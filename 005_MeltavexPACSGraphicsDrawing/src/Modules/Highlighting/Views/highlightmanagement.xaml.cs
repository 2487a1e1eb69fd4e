/*
 * Code-behind for the highlight management grid. It offers the HighlightColor values for binding.
 * Its event handlers keep the HighlightViewModel in the DataContext in step with the grid:
 * toggling all highlights, mirroring row selection and recording a name before it is edited.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Meltavex.PACS.Graphics.Drawing.Wpf;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting.Views
{
	public partial class HighlightManagement : UserControl
	{
        public HighlightManagement()
		{
			this.InitializeComponent();
        }
        /// <summary>
        /// Builds a new list of the HighlightColor names on every read, ordered by the enum's
        /// underlying values.
        /// </summary>
        public List<string> ColorStrings
        {
            get
            {
                var values = new List<string>();
                foreach (var color in Enum.GetNames(typeof(HighlightColor)))
                {
                    values.Add(color);
                }
                return values;
            }
        }

        /// <summary>
        /// Yields each HighlightColor value lazily, paired with its name, so a combo box can show
        /// the text and bind the value.
        /// </summary>
        public IEnumerable<Tuple<HighlightColor, string>> ColorEnums
        {
            get
            {
                foreach (HighlightColor color in Enum.GetValues(typeof(HighlightColor)))
                {
                    yield return Tuple.Create(color, color.ToString());
                }
            }
        }

        void CheckAll_Click(object sender, RoutedEventArgs e)
        {
            HighlightViewModel viewModel = DataContext as HighlightViewModel;
            // Every Enabled assignment runs inside ChangeSignal.SuspendedBlock, which is disposed
            // once the loop ends or throws.
            using (ChangeSignal.SuspendedBlock)
            {
                foreach (RegionHighlighting r in viewModel.Highlights)
                        r.Enabled = CheckAll.IsChecked.Value;
            }

        }

        /// <summary>
        /// Applies the grid's selection change to the view model's SelectedHighlights. Removed rows
        /// are taken out first, then added rows are put in. Items that are not RegionHighlighting
        /// are ignored.
        /// </summary>
        void HighlightList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HighlightViewModel viewModel = DataContext as HighlightViewModel;

            foreach (var item in e.RemovedItems)
            {
                if (item is RegionHighlighting)
                    viewModel.SelectedHighlights.Remove(item as RegionHighlighting);
            }
            foreach (var item in e.AddedItems)
            {
                if (item is RegionHighlighting)
                    viewModel.SelectedHighlights.Add(item as RegionHighlighting);
            }
        }

        void HighlightList_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            HighlightViewModel viewModel = DataContext as HighlightViewModel;
            // The row's own DataContext gives the highlight being edited.
            RegionHighlighting high = e.Row.DataContext as RegionHighlighting;
            // The name is stored before editing starts, so the view model has the value from
            // before the edit.
            viewModel.RegionHighlightingEditingName = high.Name;
        }

        void HighlightList_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var viewModel = DataContext;
            var row = e.Row.DataContext;
        }
    }
}
