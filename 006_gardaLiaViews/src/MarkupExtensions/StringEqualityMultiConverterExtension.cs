/*
 * Creates a StringEqualityMultiConverter lazily on the first ProvideValue call and returns that
 * same instance on every later call. The default mode of Lazy makes that first creation
 * thread-safe.
 */
using System;
using System.Windows.Markup;
using gardaLia.Views.Converters;

namespace gardaLia.Views.MarkupExtensions
{
    public class StringEqualityMultiConverterExtension : MarkupExtension
    {
        static  Lazy<StringEqualityMultiConverter>  converter = new Lazy<StringEqualityMultiConverter>(()=>{ return new StringEqualityMultiConverter(); });
        public StringEqualityMultiConverterExtension():base()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter.Value;
        }
    }
}
