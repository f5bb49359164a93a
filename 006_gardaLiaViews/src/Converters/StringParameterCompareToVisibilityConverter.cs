/*
 * Shows an element only when the text of a bound value matches the binding parameter; one-way
 * only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Visible when the value's text equals the parameter, otherwise collapsed.
    /// </summary>
    public class StringParameterCompareToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The match is ordinal and case-sensitive. A null value with a null parameter shows
            // the element, and an integer 5 matches the parameter "5".
            return string.Equals(value?.ToString(), parameter?.ToString()) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
