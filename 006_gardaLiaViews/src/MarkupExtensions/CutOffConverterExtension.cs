/*
 * Markup extension named CutOff that supplies the single static CutoffConverter to every XAML
 * binding that uses it.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class CutOffConverterExtension : MarkupExtension
    {
        private static Converters.CutoffConverter converter = new Converters.CutoffConverter();

        public CutOffConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
