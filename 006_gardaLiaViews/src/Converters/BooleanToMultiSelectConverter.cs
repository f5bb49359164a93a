/*
 * Maps a boolean to a list's SelectionMode and back again.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// true lets a list select several items, false only one.
    /// </summary>
    public class BooleanToMultiSelectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a bool that is true, including null, gives Single.
            return value is bool b && b ? SelectionMode.Multiple : SelectionMode.Single;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both Multiple and Extended map back to true. Single, or any value that is not a
            // SelectionMode, gives false.
            return value is SelectionMode mode && mode != SelectionMode.Single;
        }
    }
}
