using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Gives the value's type, so a DataTrigger can compare it with {x:Type}.
    /// </summary>
    public class DataTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.GetType();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
