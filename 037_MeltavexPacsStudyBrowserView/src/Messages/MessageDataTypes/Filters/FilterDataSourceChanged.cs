/*
 * Tells a filter list that its data sources changed, holding the new sources as one string and an
 * earlier count.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class FilterDataSourceChanged
    {
        /// <summary>
        /// FilterListWhereDataSourceChanged must be set, because its tab type is read here;
        /// DataSourceList is printed as it stands.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Data Source Changed:  FilterList = {0}, Datasources = {1}",
                FilterListWhereDataSourceChanged.ListTabType, DataSourceList);
        }

        public FilterListViewModel FilterListWhereDataSourceChanged;
        public string DataSourceList;
        public int PreviousCount;
    }
}
