/*
 * Returns one readonly static RelayLanguageDisplayConverter to every XAML use of this extension;
 * the field cannot be reassigned after the class has been initialized.
 */
using gardaLia.Views.Converters;
using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class RelayLanguageDisplayConverterExtension : MarkupExtension
    {
        private static readonly RelayLanguageDisplayConverter converter = new RelayLanguageDisplayConverter();
        public RelayLanguageDisplayConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
