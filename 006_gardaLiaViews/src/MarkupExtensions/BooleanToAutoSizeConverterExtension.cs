/*
 * Markup extension that wraps a single static BooleanToAutoSizeConverter; each evaluation in XAML
 * gets that same instance back and ignores the supplied service provider.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class BooleanToAutoSizeConverterExtension : MarkupExtension
    {
        private static Converters.BooleanToAutoSizeConverter converter = new Converters.BooleanToAutoSizeConverter();

        public BooleanToAutoSizeConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }

    }

   
}
