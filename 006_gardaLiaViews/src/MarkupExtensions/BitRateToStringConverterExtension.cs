/*
 * Markup extension that returns a single readonly BitRateToStringConverter for every XAML use,
 * without consulting the service provider.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class BitRateToStringConverterExtension : MarkupExtension
    {
        private static readonly Converters.BitRateToStringConverter Converter = new Converters.BitRateToStringConverter();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }
    }
}
