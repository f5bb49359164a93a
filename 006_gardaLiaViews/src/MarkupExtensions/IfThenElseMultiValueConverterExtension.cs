/*
 * Provides the shared static IfThenElseMultiValueConverter to XAML; each ProvideValue call returns
 * that same instance and leaves the service provider unused.
 */
using gardaLia.Views.Converters;
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class IfThenElseMultiValueConverterExtension : MarkupExtension
    {
        private static IfThenElseMultiValueConverter converter = new IfThenElseMultiValueConverter();

        public IfThenElseMultiValueConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
