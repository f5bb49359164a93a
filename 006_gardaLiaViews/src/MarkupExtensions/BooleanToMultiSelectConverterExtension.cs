/*
 * Exposes one static BooleanToMultiSelectConverter to XAML through ProvideValue, which returns
 * that same object each time, whatever the target property.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class BooleanToMultiSelectConverterExtension : MarkupExtension
    {
        private static Converters.BooleanToMultiSelectConverter converter = new Converters.BooleanToMultiSelectConverter();

        public BooleanToMultiSelectConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
