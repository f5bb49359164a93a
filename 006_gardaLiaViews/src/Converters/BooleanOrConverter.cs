/*
 * Combines the values of a multi-binding with logical OR.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Linq;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// true when any value is true.
    /// </summary>
    public class BooleanOrConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-boolean values, including UnsetValue, count as false. An empty array or null
            // gives false.
            return values != null && values.Any(v => v is bool b && b);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
