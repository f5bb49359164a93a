/*
 * Picks one of two texts from the binding parameter by a bool, and maps a text back to a bool.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// The parameter holds both texts as "TrueText|FalseText".
    /// </summary>
    public class BooleanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var texts = (parameter?.ToString() ?? "").Split('|');
            bool b = value is bool v && v;
            // If the parameter has no false part, false gives an empty string. For example,
            // "On|Off" with true gives "On", and with null gives "Off".
            return b ? texts[0] : (texts.Length > 1 ? texts[1] : "");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var texts = (parameter?.ToString() ?? "").Split('|');
            // Only the true text converts back to true. Any other text, including the false text,
            // gives false.
            return Equals(value, texts[0]);
        }
    }
}
