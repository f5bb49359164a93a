/*
 * Returns the shared static BooleanOrConverter to every XAML usage; the service provider argument
 * passed to ProvideValue is not used.
 */
using gardaLia.Views.Converters;
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class BooleanOrConverterExtension : MarkupExtension
    {
        private static BooleanOrConverter converter = new BooleanOrConverter();

        public BooleanOrConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }

    }
}
