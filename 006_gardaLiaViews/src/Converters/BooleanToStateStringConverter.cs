/*
 * Converts a boolean to the localized On or Off text and back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using gardaLia.Views.Localization;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Shows a setting's state as the localized "On" or "Off".
    /// </summary>
    public class BooleanToStateStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-boolean input, null included, shows as Off.
            return Localize.GetString(value is bool b && b ? LocalizationNames.StateStringConverterOn : LocalizationNames.StateStringConverterOff);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Compares against the On text of the current localization, so any other string, Off
            // included, converts back to false. The culture argument is not used.
            return Equals(value, Localize.GetString(LocalizationNames.StateStringConverterOn));
        }
    }
}
