/*
 * Supplies the static DialStringFormatConverter to XAML. The field is public, so code can also
 * reach the same instance directly through DialStringFormatConverterExtension.converter.
 */
using gardaLia.Views.Converters;
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class DialStringFormatConverterExtension : MarkupExtension
    {
        public static DialStringFormatConverter converter = new DialStringFormatConverter();

        public DialStringFormatConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
