/*
 * Gives XAML bindings the shared BooleanToStringConverter from gardaLia.Views.Converters; every
 * ProvideValue call returns that single static instance.
 */
using gardaLia.Views.Converters;
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class BooleanToStringConverterExtension : MarkupExtension
    {
        private static BooleanToStringConverter converter = new BooleanToStringConverter();

        public BooleanToStringConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }

    }
}
