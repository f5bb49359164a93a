/*
 * Returns one shared static TabSizeConverter from ProvideValue, so every XAML binding that uses
 * this extension gets the same converter.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class TabSizeConverterExtension : MarkupExtension
    {
        private static Converters.TabSizeConverter converter = new Converters.TabSizeConverter();

        public TabSizeConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }

    }
}
