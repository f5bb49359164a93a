using System;
using System.Windows.Markup;

namespace gardaLia.Views.MarkupExtensions
{
    public class SubstringConverterExtension : MarkupExtension
    {
        /// <summary>
        /// This static holds an instance of this extension type, and ProvideValue returns that
        /// instance.
        /// </summary>
        static SubstringConverterExtension converter = new SubstringConverterExtension();
        public SubstringConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter;
        }
    }
}
