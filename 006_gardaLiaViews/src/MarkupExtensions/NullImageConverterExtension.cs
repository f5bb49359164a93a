/*
 * Returns the single static NullImageConverter each time XAML evaluates this extension, so every
 * use shares one converter.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class NullImageConverterExtension : MarkupExtension
    {
        private static Converters.NullImageConverter converter = new Converters.NullImageConverter();
        public NullImageConverterExtension():base()
        {

        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
