/*
 * Markup extension that returns the single static TimeSpanToStringConverter to each XAML use and
 * ignores the service provider passed in.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class TimeSpanToStringConverterExtension : MarkupExtension
    {
        private static Converters.TimeSpanToStringConverter converter = new Converters.TimeSpanToStringConverter();
        public TimeSpanToStringConverterExtension():base()
        {

        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
