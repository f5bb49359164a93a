/*
 * Turns a numeric bit rate into a short localized label, choosing one of three unit words by the
 * size of the value. Anything that cannot be converted to a double is returned unchanged.
 */
using gardaLia.Views.Localization;
using System;
using System.Globalization;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Converts from a bitrate int to a human readable string e.g.
    /// 
    /// bits per second   : Bits/second
    /// under 1 million   : kilobits/second
    /// above 1 million   : megabits/second
    /// </summary>
    class BitRateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                double intValue = System.Convert.ToDouble(value);
                // The megabit threshold is 1,024,000, and the same figure is the divisor, so
                // 2,048,000 shows as 2.0 with the megabit label. Values from 1,001 up to 1,023,999
                // take the kilobit branch, where the divisor is 1,000, so 1,500 shows as 1.5.
                if (intValue >= 1024 * 1000) // mpbs
                {
                    return string.Format("{0:N1}", Math.Round( (intValue / (1024 * 1000)), 1)) + " " + Localize.GetString(LocalizationNames.BitRateConverterMegabitsPerSecond);
                }
                else if (intValue > 1000)
                {
                    string localKbps = Localize.GetString(LocalizationNames.BitRateConverterKilobitsPerSecond);
                    return Math.Round((intValue / 1000), 1) + " " + localKbps;
                }
                else
                {
                    string localbps = Localize.GetString(LocalizationNames.BitRateConverterBitsPerSecond);
                    return intValue + " " + localbps;
                }
            }
            catch
            {
                return value; // Default to the original value
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
