/*
 * Divides the bound value by the converter parameter, both read as doubles in the binding's
 * culture, and multiplies by it on the way back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Meltavex.Pacs.WPFCommon.Helpers
{
    /// <summary>
    /// Binding converter: the bound double divided by the parameter.
    /// </summary>
    public class DoubleDivisionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, culture) / System.Convert.ToDouble(parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Undoes Convert: with parameter 4, a value of 12 shows as 3, and 3 writes back as 12.
            return System.Convert.ToDouble(value, culture) * System.Convert.ToDouble(parameter, culture);
        }
    }
}
