/*
 * Chooses between two bound values of a MultiBinding by a bound condition.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Values: condition, then-value, else-value; gives the then-value when the condition is true.
    /// </summary>
    public class IfThenElseMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With fewer than three values the target is left unset instead of indexing past the
            // array.
            if (values == null || values.Length < 3)
                return DependencyProperty.UnsetValue;
            // Only a boxed true selects the then-value. False, null or a non-bool condition gives
            // the else-value.
            return values[0] is bool b && b ? values[1] : values[2];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
