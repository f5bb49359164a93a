using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Shows a duration as "m:ss", or "h:mm:ss" from an hour on. Takes a TimeSpan, a start time
    /// (the time elapsed since then) or a number of seconds.
    /// </summary>
    public class ElapsedTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan span;
            if (value is TimeSpan ts)
                span = ts;
            else if (value is DateTime start)
                span = DateTime.Now - start;
            else if (value != null && double.TryParse(value.ToString(), NumberStyles.Float, culture, out double seconds))
                span = TimeSpan.FromSeconds(seconds);
            else
                return "";
            return TimeSpanToStringConverter.Format(span);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
