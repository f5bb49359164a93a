/*
 * Returns one shared DoubleFactorConverter, held in a static field, whenever XAML evaluates this
 * extension; it takes no settings for individual uses.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class DoubleFactorConverterExtension : MarkupExtension
    {
        private static Converters.DoubleFactorConverter converter = new Converters.DoubleFactorConverter();
        public DoubleFactorConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
