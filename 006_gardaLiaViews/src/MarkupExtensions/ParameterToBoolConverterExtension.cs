/*
 * Supplies XAML with a single static ParameterToBoolConverter taken from a Common.Converters
 * namespace, unlike the sibling extensions, which use the Views converters.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class ParameterToBoolConverterExtension : MarkupExtension
    {
        private static Common.Converters.ParameterToBoolConverter converter = new Common.Converters.ParameterToBoolConverter();
        public ParameterToBoolConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
