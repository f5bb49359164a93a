/*
 * Negates a boolean binding in both directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    public class BooleanInvertConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a bool yields UnsetValue, so the target falls back to its
            // default.
            return value is bool b ? !b : DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negation is its own inverse, so converting back reuses Convert.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
