/*
 * Gives every XAML use of this extension the same static SubstringConverter instance, without
 * reading the service provider.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class SubstringConverterExtension : MarkupExtension
    {
        static Converters.SubstringConverter converter = new Converters.SubstringConverter();
        public SubstringConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
