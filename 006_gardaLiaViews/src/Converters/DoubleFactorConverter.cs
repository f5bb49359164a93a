/*
 * Scales a number by a factor taken from the binding parameter and divides it out again on the way
 * back. HeightToWidthConverter reuses the same Factor parsing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Multiplies the value by the factor in the parameter (1 when none).
    /// </summary>
    public class DoubleFactorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return System.Convert.ToDouble(value) * Factor(parameter);
            }
            catch
            {
                // If the value or the parameter cannot be read as a number, the target property is
                // left unset instead of an exception being raised.
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Here a parse failure throws, and a zero factor gives infinity.
            return System.Convert.ToDouble(value) / Factor(parameter);
        }

        internal static double Factor(object parameter)
        {
            // A string parameter is read with the invariant culture, so "0.5" parses the same in
            // any UI culture. For example, value 40 with "0.5" gives 20.
            return parameter == null ? 1.0 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        }
    }
}
