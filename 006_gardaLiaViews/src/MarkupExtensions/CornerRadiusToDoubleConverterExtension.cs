/*
 * Lets XAML reference a single static CornerRadiusToDoubleConverter; every ProvideValue call hands
 * back that object instead of creating another one.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class CornerRadiusToDoubleConverterExtension : MarkupExtension
    {
        private static Converters.CornerRadiusToDoubleConverter converter = new Converters.CornerRadiusToDoubleConverter();
        public CornerRadiusToDoubleConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
