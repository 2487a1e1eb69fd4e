/*
 * Backs a free-text filter whose value is the typed text. It resets to an empty string and saves
 * and restores visibility, width and text through FilterInfo, with no custom data.
 */
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements
{
    public class FilterTextViewModel : FilterObjectBase
    {
        private string _text;

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged(() => Text);
                }
            }
        }

        public void Reset()
        {
            Text = string.Empty;
        }

        public FilterInfo GetFilterInfo()
        {
            FilterInfo filterInfo = new FilterInfo
            {
                Visible = Visible,
                Width = Width,
                FilterValue = Text,
                Type = FilterType,
            };  // No custom data here
            return filterInfo;
        }

        public void InitFromFilterInfo(FilterInfo filterInfo)
        {
            Visibility = filterInfo.Visible ? Visibility.Visible : Visibility.Collapsed;
            Width = filterInfo.Width;
            // A stored width under 40, such as 0 from never-saved info, falls back to 130, as in
            // the other filter types.
            if (Width < 40)
            {
                Width = 130;
            }
            Text = filterInfo.FilterValue;
        }
    }
}
