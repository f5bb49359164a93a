/*
 * Exposes the static TimeSpanToMillisecondsConverter from gardaLia.Views.Converters to XAML;
 * ProvideValue returns that one instance each time it is evaluated.
 */
using gardaLia.Views.Converters;
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class TimeSpanToMillisecondsConverterExtension : MarkupExtension
    {
        private static TimeSpanToMillisecondsConverter converter = new TimeSpanToMillisecondsConverter();
        public TimeSpanToMillisecondsConverterExtension():base()
        {

        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
