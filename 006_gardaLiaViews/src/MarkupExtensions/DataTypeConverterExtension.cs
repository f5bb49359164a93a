/*
 * Returns a shared static DataTypeConverter from ProvideValue so that XAML can apply it inline;
 * the service provider is ignored.
 */
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class DataTypeConverterExtension : MarkupExtension
    {
        private static Converters.DataTypeConverter converter = new Converters.DataTypeConverter();

        public DataTypeConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }

    }
}
