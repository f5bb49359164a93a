using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Collections;
using System.Linq;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Values: a validation error and the element's error list (Validation.Errors); true when the
    /// error is the first of the list, so only that one is shown.
    /// </summary>
    public class ValidationIsFirstErrorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[1] is IEnumerable errors))
                return false;
            var first = errors.Cast<object>().FirstOrDefault();
            return first != null && ReferenceEquals(first, values[0]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
