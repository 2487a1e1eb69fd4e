/*
 * Sums every value of a multi-binding, each read as a double in the binding's culture, and adds
 * the converter parameter when one is set; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Meltavex.Pacs.WPFCommon.Helpers
{
    /// <summary>
    /// Multi-binding converter: the sum of the bound doubles plus the parameter (if any).
    /// </summary>
    public class DoubleAdditionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double sum = values.Sum(value => System.Convert.ToDouble(value, culture));
            // A null parameter adds nothing: values 10 and 5 give 15, or 17 with parameter "2".
            if (parameter != null)
            {
                sum += System.Convert.ToDouble(parameter, culture);
            }
            return sum;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
