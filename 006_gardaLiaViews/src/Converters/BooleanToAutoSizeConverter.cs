using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// true gives an automatic size; false gives the size in the parameter (0 when none).
    /// Works for plain sizes (NaN is Auto) and for GridLength targets.
    /// </summary>
    public class BooleanToAutoSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool auto = value is bool b && b;
            double size = 0;
            if (!auto && parameter != null)
                double.TryParse(parameter.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out size);

            if (targetType == typeof(GridLength))
                return auto ? GridLength.Auto : new GridLength(size);
            return auto ? double.NaN : size;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
