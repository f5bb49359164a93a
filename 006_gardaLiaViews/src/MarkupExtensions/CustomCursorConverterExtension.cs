/*
 * Returns the one static CustomCursorConverter instance whenever XAML evaluates this extension, so
 * all bindings that use it share that instance.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class CustomCursorConverterExtension : MarkupExtension
    {
        private static Converters.CustomCursorConverter converter = new Converters.CustomCursorConverter();
        public CustomCursorConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
