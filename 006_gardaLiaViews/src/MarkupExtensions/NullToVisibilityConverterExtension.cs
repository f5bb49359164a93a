/*
 * Returns the static NullToVisibilityConverter to every XAML use; one instance is created for the
 * class and reused by all bindings.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class NullToVisibilityConverterExtension : MarkupExtension
    {
        private static Converters.NullToVisibilityConverter converter = new Converters.NullToVisibilityConverter();

        public NullToVisibilityConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
