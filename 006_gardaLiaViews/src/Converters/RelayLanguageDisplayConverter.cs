using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using gardaLia.Views.Localization;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// English is the default relay language and shows nothing; Spanish shows its localized label.
    /// </summary>
    public class RelayLanguageDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Equals(value as string, "Spanish", StringComparison.OrdinalIgnoreCase)
                ? Localize.GetString(LocalizationNames.RelayLanguageConverterSpanish) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
