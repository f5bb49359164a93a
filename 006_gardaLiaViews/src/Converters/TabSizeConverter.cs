using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace gardaLia.Views.Converters
{
    /// <summary>
    /// Shares a TabControl's width out among its tabs (1 px each kept for the border).
    /// </summary>
    public class TabSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TabControl tabControl) || tabControl.Items.Count == 0)
                return 0.0;
            double width = tabControl.ActualWidth / tabControl.Items.Count;
            return width <= 1 ? 0.0 : width - 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
