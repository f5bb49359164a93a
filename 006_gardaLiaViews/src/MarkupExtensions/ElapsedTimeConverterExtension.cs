/*
 * Exposes the static ElapsedTimeConverter from gardaLia.Views.Converters to XAML and returns that
 * single instance on each ProvideValue call.
 */
using gardaLia.Views.Converters;
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class ElapsedTimeConverterExtension : MarkupExtension
    {
        private static ElapsedTimeConverter converter = new ElapsedTimeConverter();
        public ElapsedTimeConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
