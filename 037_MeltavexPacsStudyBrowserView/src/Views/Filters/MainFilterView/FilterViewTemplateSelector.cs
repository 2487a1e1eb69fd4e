using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.MainFilterView
{
    public class FilterViewTemplateSelector : DataTemplateSelector
    {
        private string _lastTemplateName;

        public override DataTemplate SelectTemplate(
            object item, DependencyObject container)
          {
            // try to get an instance of FrameworkElement and make sure a valid data item has been passed
            var element = container as FrameworkElement;
            if (element != null && item != null && item is FilterTabBase)
            {
                // pick up appropriate template key and remove invalid path parts
                string templateName = (item as FilterTabBase).TemplateName;

                // Consecutive items with the same name starting with 'C' alternate keys. For
                // example, "Cx", "Cx", "Cx" resolve to "Cx", "Cx2", "Cx", because the stored name
                // then holds the suffix.
                if ((templateName == _lastTemplateName) && (templateName[0] == 'C'))
                {
                    templateName += "2";
                }

                _lastTemplateName = templateName;

                // FindResource throws when the key is missing. A resource that is not a
                // DataTemplate yields null.
                return element.FindResource(templateName) as DataTemplate;
            }
            return null;
        }
    }
}
