/*
 * Turns a DateTime into a localized relative-day label. It counts whole local calendar days back
 * from today and uses that count to index two tables of localization keys. Future dates, and dates
 * past the tables, fall back to the culture's short date.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using gardaLia.Views.Localization;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Shows a date relative to today ("Today", "Yesterday", "3 days ago", "2 weeks ago");
    /// dates older than four weeks show as the short date.
    /// </summary>
    public class GardaLiaDateToStringConverter : IValueConverter
    {
        private static readonly LocalizationNames[] DaysAgo =
        {
            LocalizationNames.RelativeDayToday, LocalizationNames.RelativeDayYesterday, LocalizationNames.RelativeDay2DaysAgo,
            LocalizationNames.RelativeDay3DaysAgo, LocalizationNames.RelativeDay4DaysAgo, LocalizationNames.RelativeDay5DaysAgo,
            LocalizationNames.RelativeDay6DaysAgo
        };

        private static readonly LocalizationNames[] WeeksAgo =
        {
            LocalizationNames.RelativeDay1WeekAgo, LocalizationNames.RelativeDay2WeeksAgo,
            LocalizationNames.RelativeDay3WeeksAgo, LocalizationNames.RelativeDay4WeeksAgo
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
                return "";
            // Days are counted between local calendar dates, not 24-hour spans, so late yesterday
            // still counts as 1.
            int days = (int)(DateTime.Today - date.ToLocalTime().Date).TotalDays;
            // A date after today gives a negative count and shows as a plain short date.
            if (days < 0)
                return date.ToLocalTime().ToString("d", culture);
            // Counts from 0 to 6 index DaysAgo directly.
            if (days < DaysAgo.Length)
                return Localize.GetString(DaysAgo[days]);
            // From 7 days on, whole weeks minus one index WeeksAgo. Days 7 to 13 give the one-week
            // label and days 28 to 34 the four-week label. At 35 days the index is 4, which falls
            // through to the short date.
            if (days / 7 - 1 < WeeksAgo.Length)
                return Localize.GetString(WeeksAgo[days / 7 - 1]);
            return date.ToLocalTime().ToString("d", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
