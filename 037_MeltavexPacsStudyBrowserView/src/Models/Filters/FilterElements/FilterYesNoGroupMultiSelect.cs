/*
 * A yes/no filter group with All, Yes and No options, in which checking Yes or No unchecks the
 * other.
 */
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;


namespace Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements
{
    public class FilterYesNoGroupMultiSelect : FilterGroupMultiSelectViewModel
    {
        public FilterYesNoGroupMultiSelect(string filterName)
        {
            FilterName = filterName;
            Add(new FilterGroupOption { OptionName = Strings.All, IsSelectAllOption = true });
            Add(new FilterGroupOption { OptionName = Strings.Yes, Selected = false });
            Add(new FilterGroupOption { OptionName = Strings.No, Selected = false });
            AddDefaultSelectAllOption = true;
        }

        /// <summary>
        /// Called from FilterGroupOption.Selected after the group's clearing step; options are
        /// matched by their localized text, so any other option name changes nothing.
        /// </summary>
        public void EnsureYesNoIsMutuallyExclusive(FilterGroupOption filterGroupOption)
        {
            if (filterGroupOption.OptionName == Strings.Yes)
            {
                UncheckOption(Strings.No);
            }
            if (filterGroupOption.OptionName == Strings.No)
            {
                UncheckOption(Strings.Yes);
            }

        }

        private void UncheckOption(string optionName)
        {
            foreach (FilterGroupOption filterGroupOption in OptionList)
            {
                if (filterGroupOption.OptionName == optionName)
                {
                    // SetSelected updates the checkbox but skips the Selected setter, so
                    // unchecking the partner does not rerun the group cascade; break stops at the
                    // first match.
                    filterGroupOption.SetSelected(false, true);
                    break;
                }
            }
        }

    }
}
