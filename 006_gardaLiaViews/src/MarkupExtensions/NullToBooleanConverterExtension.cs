/*
 * Markup extension that supplies one shared NullToBooleanConverter, held in a static field, to
 * each XAML binding; the service provider argument is unused.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class NullToBooleanConverterExtension : MarkupExtension
    {
        private static Converters.NullToBooleanConverter converter = new Converters.NullToBooleanConverter();
        public NullToBooleanConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
