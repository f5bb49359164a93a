/*
 * Markup extension, with no explicit constructor, that returns the one static
 * BooleanToStateStringConverter for every XAML use.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class BooleanToStateStringConverterExtension : MarkupExtension
    {
        private static Converters.BooleanToStateStringConverter converter = new Converters.BooleanToStateStringConverter();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
