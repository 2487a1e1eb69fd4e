using System;
using System.Globalization;
using System.Windows.Data;

namespace Meltavex.Pacs.StudyBrowserView.Sorting
{
    /// <summary>
    /// Groups items into two groups: the predicate gets the item's first property value and its
    /// second property value (null when no second property is named); items that pass go under
    /// the first name, the rest under the second.
    /// </summary>
    public class BinaryPropertyGroupDescription : PropertyGroupDescription
    {
        private readonly Func<object, object, bool> _predicate;
        private readonly string _secondPropertyName;
        private readonly string _matchName;
        private readonly string _otherName;

        public BinaryPropertyGroupDescription(Func<object, object, bool> predicate, string propertyName, string secondPropertyName, string matchName, string otherName)
            : base(propertyName)
        {
            _predicate = predicate;
            _secondPropertyName = secondPropertyName;
            _matchName = matchName;
            _otherName = otherName;
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            object firstValue = base.GroupNameFromItem(item, level, culture);
            object secondValue = null;
            if (_secondPropertyName != null)
            {
                var property = item.GetType().GetProperty(_secondPropertyName);
                secondValue = property == null ? null : property.GetValue(item, null);
            }
            return _predicate(firstValue, secondValue) ? _matchName : _otherName;
        }
    }
}
