using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Cuts a text down to the number of characters in the parameter and ends it with "...".
    /// </summary>
    public class CutoffConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString() ?? "";
            if (parameter == null || !int.TryParse(parameter.ToString(), out int max) || max < 0 || text.Length <= max)
                return text;
            return text.Substring(0, max) + "...";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
