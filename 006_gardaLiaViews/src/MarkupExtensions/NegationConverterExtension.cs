/*
 * Hands every XAML use the same static NegationConverter instance; ProvideValue performs no lookup
 * and creates nothing new.
 */
using gardaLia.Views.Converters;
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class NegationConverterExtension : MarkupExtension
    {
        private static NegationConverter converter = new NegationConverter();
        public NegationConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }

    }
}
