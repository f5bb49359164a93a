/*
 * Markup extension that hands XAML the one static GardaLiaDateToStringConverter, so every binding
 * that uses it shares that converter object.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class GardaLiaDateToStringConverterExtension : MarkupExtension
    {
        private static Converters.GardaLiaDateToStringConverter converter = new Converters.GardaLiaDateToStringConverter();
        public GardaLiaDateToStringConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
