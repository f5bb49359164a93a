/*
 * Markup extension that returns the single static StringParameterCompareToVisibilityConverter to
 * each XAML usage, so every binding that uses it shares one converter object.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class StringParameterCompareToVisibilityConverterExtension : MarkupExtension
    {
        private static Converters.StringParameterCompareToVisibilityConverter converter = new Converters.StringParameterCompareToVisibilityConverter();

        public StringParameterCompareToVisibilityConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
