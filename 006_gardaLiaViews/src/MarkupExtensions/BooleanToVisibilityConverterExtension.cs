/*
 * Markup extension that returns one static BooleanToVisibilityConverter instance to every XAML
 * use; the service provider passed in is never read.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class BooleanToVisibilityConverterExtension : MarkupExtension
    {
        static BooleanToVisibilityConverter converter = new BooleanToVisibilityConverter();

        public BooleanToVisibilityConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
