/*
 * Compares the values of a MultiBinding by their ToString text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Linq;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// true when all values have the same text.
    /// </summary>
    public class StringEqualityMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With no values the result is false, not the true that All would give for an empty
            // array.
            if (values == null || values.Length == 0)
                return false;
            var first = values[0]?.ToString();
            // The comparison is ordinal and case-sensitive. All nulls compare equal, but null and
            // an empty string differ.
            return values.All(v => v?.ToString() == first);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
