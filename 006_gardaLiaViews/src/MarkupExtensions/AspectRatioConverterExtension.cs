/*
 * XAML markup extension that hands out one static AspectRatioConverter instance, so every binding
 * that uses it shares one converter; the service provider is ignored.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class AspectRatioConverterExtension : MarkupExtension
    {
        private static Converters.AspectRatioConverter converter = new Converters.AspectRatioConverter();
        public AspectRatioConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
