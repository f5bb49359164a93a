/*
 * Takes part of the text of a bound value, with start and length parsed from the parameter and
 * clamped to the text's bounds.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// The parameter is "length" or "start,length"; a part past the end of the text is cut short.
    /// </summary>
    public class SubstringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString() ?? "";
            var parts = (parameter?.ToString() ?? "").Split(',');
            int start = 0, length;
            // When both parts parse, they give start and length. Otherwise the first part alone is
            // the length, counted from position 0. A parameter that does not parse returns the
            // text unchanged.
            if (parts.Length == 2 && int.TryParse(parts[0], out start) && int.TryParse(parts[1], out length)) { }
            else if (!int.TryParse(parts[0], out length))
                return text;
            start = Math.Clamp(start, 0, text.Length);
            // Start is clamped first, so text.Length - start is never negative. For example,
            // "hello" with "3,10" gives start 3 and a length clamped to 2, which is "lo".
            return text.Substring(start, Math.Clamp(length, 0, text.Length - start));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
