/*
 * Markup extension that returns the one static NegatedBooleanToVisibilityConverter from the
 * project's Converters namespace to every XAML binding that uses it.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class NegatedBooleanToVisibilityConverterExtension : MarkupExtension
    {
        private static Converters.NegatedBooleanToVisibilityConverter converter = new Converters.NegatedBooleanToVisibilityConverter();

        public NegatedBooleanToVisibilityConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
