/*
 * Formats a TimeSpan as a clock-style duration. The static Format method is shared with
 * ElapsedTimeConverter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Shows a TimeSpan as "m:ss", or "h:mm:ss" from an hour on; negative spans show as 0:00.
    /// </summary>
    public class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TimeSpan span ? Format(span) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        internal static string Format(TimeSpan span)
        {
            // Clamping to zero keeps a minus sign out of the output.
            if (span < TimeSpan.Zero)
                span = TimeSpan.Zero;
            // TotalHours is used so that days roll into the hour count. For example, 25.5 hours
            // and 3 seconds shows "25:30:03", and 75 seconds shows "1:15". Fractions of a second
            // are dropped.
            return span.TotalHours >= 1
                ? string.Format("{0}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds)
                : string.Format("{0}:{1:00}", span.Minutes, span.Seconds);
        }
    }
}
