/*
 * Hosts a search filter tab and, on construction, announces the tab and its SearchFilter list to
 * FilterMediator colleagues.
 */
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterTabs
{
    /// <summary>
    /// Interaction logic for SearchTabView.xaml
    /// </summary>
    public partial class SearchTabView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Constructor, setup components and notify the mediator a search tab has been created
        /// </summary>
        public SearchTabView()
        {
            // InitializeComponent must run first because it sets the XAML-named fields such as
            // SearchFilter, which would otherwise still be null in the message below.
            InitializeComponent();

            // The message is sent from the constructor, so receivers get this control before it is
            // loaded or shown.
            FilterMediator.Instance.NotifyColleagues(FilterMessages.NewSearchTabViewCreated,
                                                     new FilterTabViewData
                                                         {
                                                             FilterTabView = this,
                                                             FilterListView = SearchFilter
                                                         });
        }

        #endregion Constructor
    }
}
