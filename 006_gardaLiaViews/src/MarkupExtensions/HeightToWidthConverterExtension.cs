/*
 * Returns a single static HeightToWidthConverter to each XAML use of this extension and ignores
 * the service provider argument.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class HeightToWidthConverterExtension : MarkupExtension
    {
        static Converters.HeightToWidthConverter converter = new Converters.HeightToWidthConverter();

        public HeightToWidthConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
