/*
 * Lets XAML reference BooleanInvertConverter inline; every use receives the one converter object
 * created by the static field initializer.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class BooleanInvertConverterExtension : MarkupExtension
    {
        private static Converters.BooleanInvertConverter converter = new Converters.BooleanInvertConverter();
        public BooleanInvertConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }

    }
}
