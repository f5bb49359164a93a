using System;
using System.Globalization;
using System.Windows.Data;

namespace Common.Converters
{
    /// <summary>
    /// True when the bound value equals the converter parameter (an enum member or text given in
    /// XAML); converting true back gives the parameter, in the bound type.
    /// </summary>
    public class ParameterToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return value == parameter;
            return string.Equals(value.ToString(), parameter.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool b) || !b || parameter == null)
                return Binding.DoNothing;
            Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (type.IsInstanceOfType(parameter))
                return parameter;
            if (type.IsEnum)
                return Enum.Parse(type, parameter.ToString(), true);
            return System.Convert.ChangeType(parameter, type, culture);
        }
    }
}
