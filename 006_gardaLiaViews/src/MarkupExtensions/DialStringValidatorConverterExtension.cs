/*
 * Markup extension that gives every XAML use the same static DialStringValidatorConverter, created
 * once along with the class and never replaced.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class DialStringValidatorConverterExtension : MarkupExtension
    {
        private static Converters.DialStringValidatorConverter converter = new Converters.DialStringValidatorConverter();
        public DialStringValidatorConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
