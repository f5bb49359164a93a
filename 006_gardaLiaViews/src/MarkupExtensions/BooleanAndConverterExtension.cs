/*
 * Supplies the same static BooleanAndConverter to every XAML usage; ProvideValue never creates a
 * new instance or reads the service provider.
 */
using gardaLia.Views.Converters;
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class BooleanAndConverterExtension : MarkupExtension
    {
        private static BooleanAndConverter converter = new BooleanAndConverter();

        public BooleanAndConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }

    }
}
