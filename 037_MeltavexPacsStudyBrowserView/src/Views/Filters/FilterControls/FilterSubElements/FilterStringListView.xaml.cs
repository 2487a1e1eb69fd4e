using System.Windows.Controls;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterControls.FilterSubElements
{
    /// <summary>
    /// Interaction logic for FilterStringListView.xaml
    /// Displays the user interface for a filter that picks one string of a list (FilterStringListViewModel). The filter list view hands in the view model as the
    /// data context.
    /// </summary>
    public partial class FilterStringListView : UserControl
    {
        public FilterStringListView()
        {
            InitializeComponent();
        }
    }
}
