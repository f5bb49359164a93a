/*
 * Maps a bool to Visibility the opposite way round, and back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// The reverse of WPF's BooleanToVisibilityConverter: true collapses, false shows.
    /// </summary>
    public class NegatedBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a non-bool value counts as false and shows the element.
            return value is bool b && b ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both Collapsed and Hidden convert back to true, and only Visible gives false.
            return value is Visibility v && v != Visibility.Visible;
        }
    }
}
