/*
 * Supplies XAML with one static ValidationIsFirstErrorConverter; every evaluation of the extension
 * returns that same shared instance and never a new one.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class ValidationIsFirstErrorConverterExtension : MarkupExtension
    {
        private static Converters.ValidationIsFirstErrorConverter converter = new Converters.ValidationIsFirstErrorConverter();

        public ValidationIsFirstErrorConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
