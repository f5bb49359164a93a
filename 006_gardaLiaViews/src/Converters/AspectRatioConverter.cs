using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Gives the height that goes with a width at the aspect ratio in the parameter
    /// (a number such as 1.7778 or "16:9"; 16:9 when none is given).
    /// </summary>
    public class AspectRatioConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return System.Convert.ToDouble(value) / ParseRatio(parameter);
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value) * ParseRatio(parameter);
        }

        private static double ParseRatio(object parameter)
        {
            var text = parameter?.ToString();
            if (string.IsNullOrEmpty(text))
                return 16.0 / 9.0;
            var parts = text.Split(':');
            return parts.Length == 2
                ? double.Parse(parts[0], CultureInfo.InvariantCulture) / double.Parse(parts[1], CultureInfo.InvariantCulture)
                : double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
