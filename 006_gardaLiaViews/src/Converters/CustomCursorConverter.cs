using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Turns a cursor name ("Hand") or the pack URI of a .cur/.ani resource into a Cursor;
    /// null or an unknown source gives the default cursor (null).
    /// </summary>
    public class CustomCursorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var source = (value ?? parameter)?.ToString();
            if (string.IsNullOrEmpty(source))
                return null;
            try
            {
                if (source.Contains("/") || source.Contains("."))
                {
                    var info = Application.GetResourceStream(new Uri(source, UriKind.RelativeOrAbsolute));
                    return info == null ? null : new Cursor(info.Stream);
                }
                return new CursorConverter().ConvertFromInvariantString(source);
            }
            catch
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
