/*
 * Fills CustomQueryTabViewModel with a fixed sample of three advanced worklists and their filter
 * items, without any data source. The constructor first builds the whole AdvancedWorklists tree.
 * It then reaches into that tree by index to make one sub-filter visible per item. Last, it
 * selects the first worklist and shows the filter area. The indexed step depends on the tree's
 * exact shape, so the list literal and the indexed lines must change together.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterTabs
{
    public class DesignCustomQueryTabViewModel : CustomQueryTabViewModel
    {
        public DesignCustomQueryTabViewModel()
        {
            // AdvancedWorklists is replaced outright rather than added to, so anything the base
            // constructor placed there is discarded. The three worklists that follow hold three,
            // one and one items.
            AdvancedWorklists = new ObservableCollection<AdvancedWorklist>
                                    {
                                        new AdvancedWorklist
                                            {
                                                WorklistName = "ER",
                                                FilterSet = new ObservableCollection<CustomQueryItem>
                                                                {
                                                                    new CustomQueryItem
                                                                        {
                                                                            // In each worklist only the first item has
                                                                            // CanBeDeleted false, and any later items have it
                                                                            // true, so both states appear. In this first
                                                                            // worklist the third item also has Enabled false,
                                                                            // which gives one disabled filter beside two enabled
                                                                            // ones.
                                                                            CanBeDeleted = false,
                                                                            Filter = new CustomQueryFilterViewModel(false)
                                                                                         {
                                                                                             Enabled = true
                                                                                         }
                                                                        },
                                                                    new CustomQueryItem
                                                                        {
                                                                            CanBeDeleted = true,
                                                                            Filter = new CustomQueryFilterViewModel(false)
                                                                                         {
                                                                                             Enabled = true
                                                                                         }
                                                                        },
                                                                    new CustomQueryItem
                                                                        {
                                                                            CanBeDeleted = true,
                                                                            Filter = new CustomQueryFilterViewModel(false)
                                                                                         {
                                                                                             Enabled = false
                                                                                         }
                                                                        }
                                                                }
                                            },
                                        new AdvancedWorklist
                                            {
                                                WorklistName = "In Patient",
                                                FilterSet = new ObservableCollection<CustomQueryItem>
                                                                {
                                                                    new CustomQueryItem
                                                                        {
                                                                            // The single item here is the first of its worklist,
                                                                            // so it follows the same rule: CanBeDeleted false
                                                                            // and Enabled true.
                                                                            CanBeDeleted = false,
                                                                            Filter = new CustomQueryFilterViewModel(false)
                                                                                         {
                                                                                             Enabled = true
                                                                                         }
                                                                        }
                                                                }
                                            },
                                        new AdvancedWorklist
                                            {
                                                WorklistName = "Out Patient",
                                                FilterSet = new ObservableCollection<CustomQueryItem>
                                                                {
                                                                    new CustomQueryItem
                                                                        {
                                                                            CanBeDeleted = false,
                                                                            Filter = new CustomQueryFilterViewModel(false)
                                                                                         {
                                                                                             Enabled = true
                                                                                         }
                                                                        }
                                                                }
                                            }
                                    };
            // These indexed lines need the tree above to exist and keep its shape. Worklist 0 must
            // hold at least three items and worklists 1 and 2 at least one each, or the indexer
            // throws. Each line sets exactly one named sub-filter of one item to Visible, so every
            // item shows a different field: PatientGroup here, then Institution, Custom1,
            // CurrentUser and AssignedTo.
            AdvancedWorklists[0].FilterSet[0].Filter.PatientGroup.Visibility = Visibility.Visible;
            AdvancedWorklists[0].FilterSet[1].Filter.Institution.Visibility = Visibility.Visible;
            AdvancedWorklists[0].FilterSet[2].Filter.Custom1.Visibility = Visibility.Visible;
            AdvancedWorklists[1].FilterSet[0].Filter.CurrentUser.Visibility = Visibility.Visible;
            AdvancedWorklists[2].FilterSet[0].Filter.AssignedTo.Visibility = Visibility.Visible;
            // Selects the first worklist, "ER", only after its items have been configured above,
            // so the selection refers to the worklist whose three items were just set up.
            CurrentWorklist = AdvancedWorklists[0];

            // FilterVisibility is set to Visible last and does not depend on the worklist setup
            // before it.
            FilterVisibility = Visibility.Visible;
        }
    }
}
