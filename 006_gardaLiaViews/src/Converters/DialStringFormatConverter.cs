using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Linq;
using gardaLia.Views.CustomControls;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Shows an all-digit dial string with dashes as FormattedTextBox types it; anything else
    /// (SIP addresses, names) is shown unchanged. Back: the dashes are taken out again.
    /// </summary>
    public class DialStringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrEmpty(text) || !text.All(char.IsDigit))
                return value;
            return FormattedTextBox.InsertDashes(text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            return text != null && !text.StartsWith("sip", StringComparison.OrdinalIgnoreCase) ? text.Replace("-", "").Replace("x", "") : value;
        }
    }
}
