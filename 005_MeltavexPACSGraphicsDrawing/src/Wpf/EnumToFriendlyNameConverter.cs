/*
 * Two WPF value converters. The first turns an enum value into the text of its
 * LocalizableDescriptionAttribute, falling back to ToString. The second negates booleans in both
 * directions and is also its own markup extension.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using System.Windows.Media;

namespace Meltavex.PACS.Graphics.Drawing.Wpf
{
    [System.Windows.Data.ValueConversion(typeof(object), typeof(string))]
    public class EnumToFriendlyNameConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // Looks up the public field named by the value's text, which exists for a defined
                // enum member. A combined flags value such as "A, B" finds no field and gives an
                // empty string.
                var fi = value.GetType().GetField(value.ToString());
                if (fi != null)
                {
                    // Only the first attribute is used. Reading its Description triggers the
                    // resource lookup, and a null or empty result falls back to the enum name.
                    var attributes = (LocalizableDescriptionAttribute[])fi.GetCustomAttributes(typeof(LocalizableDescriptionAttribute), false);

                    if ((attributes.Length > 0) && !String.IsNullOrEmpty(attributes[0].Description))
                    {
                        return attributes[0].Description;
                    }
                    else
                    {
                        return value.ToString();
                    }
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Cant convert back");

        }
    }


    /// <summary>
    /// Invert booleans 
    /// </summary>
    public class BoolInverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Returning itself lets XAML use the converter inline as a markup extension, without
        /// declaring it as a resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                return !(bool)value;
            }

            // Values that are not bool pass through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Negation is its own inverse, so converting back is the same operation.
            return Convert(value, targetType, parameter, culture); ;
        }
    }

}
