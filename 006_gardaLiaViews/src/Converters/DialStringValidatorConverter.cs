using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Text.RegularExpressions;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// true when the text can be dialed: a phone number (digits with optional +, *, # and the
    /// separators - . ( ) space) or a SIP address.
    /// </summary>
    public class DialStringValidatorConverter : IValueConverter
    {
        private static readonly Regex PhoneNumber = new Regex(@"^\+?[0-9*#][0-9*#\-\.\(\) x]*$", RegexOptions.Compiled);
        private static readonly Regex SipAddress = new Regex(@"^sips?:[^\s@]+(@[^\s@]+)?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (value as string)?.Trim();
            return !string.IsNullOrEmpty(text) && (PhoneNumber.IsMatch(text) || SipAddress.IsMatch(text));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
