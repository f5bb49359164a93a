/*
 * Turns an object into one line of space-separated name=value pairs by reflecting over its public
 * properties. Only properties marked [DataMember] that have a non-null value are written, and
 * SplunkAttribute on a property overrides the default quoting.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace gardaLia.DataModels.Logging
{
    public class SplunkSerializer<T>
    {
        public SplunkSerializer(T o)
        {
            Target = o;
            // The type comes from T, not from the runtime object, so extra properties of a derived
            // instance passed as its base type are skipped.
            TargetType = typeof(T);
        }

        public T Target { get; private set; }
        public Type TargetType { get; private set; }

        public string Serialize()
        {
            StringBuilder sb = new StringBuilder();

            foreach (PropertyInfo prop in TargetType.GetProperties())
            {
                string propName = prop.Name;
                var propValue = prop.GetValue(Target);

                var theDataMemberAttribute = prop.GetCustomAttributes(typeof(DataMemberAttribute), true)
                    .Cast<DataMemberAttribute>()
                    .OrderBy(a => a.Order);

                // A property without [DataMember], or one whose value is null, writes nothing, not
                // even its name; a null NumContacts, for example, is simply absent.
                if (propValue == null || theDataMemberAttribute == null || theDataMemberAttribute.Count() == 0)
                    continue;
                sb.Append(propName);
                sb.Append("=");

                var theSplunkAttribute = prop.GetCustomAttributes(typeof(SplunkAttribute), true)
                    .Cast<SplunkAttribute>()
                    .Select(a => a).FirstOrDefault();

                // Default rules: a Message of x="y" becomes Message="x%3D%22y%22", true becomes 1,
                // and enums and numbers use ToString, e.g. EventType=ERROR.
                if (theSplunkAttribute == null)
                {
                    if (propValue is string)
                    {
                        sb.Append("\"");
                        sb.Append(EscapeChars((string)propValue));
                        sb.Append("\"");
                    }
                    else if (propValue is bool)
                    {
                        sb.Append((bool)propValue ? "1" : "0");
                    }
                    else
                    {
                        sb.Append(propValue.ToString());
                    }
                }
                else
                {
                    if (theSplunkAttribute.SerializeWithQuotes)
                    {
                        sb.Append("\"");
                        sb.Append(EscapeChars((string)propValue));
                        sb.Append("\"");
                    }
                    else
                    {
                        sb.Append(propValue.ToString());
                    }
                }

                sb.Append(" ");
            }
            // Every pair ends with a space, so TrimEnd removes the last one; an object with
            // nothing to write gives an empty string.
            return sb.ToString().TrimEnd();
        }

        private string EscapeChars(string value)
        {
            // EscapeDataString turns = into %3D and a quote into %22; neither output contains the
            // other character, so the two passes don't interfere.
            foreach (string escapeableChar in new string[] { "=", "\"" })
            {
                value = value.Replace(escapeableChar, Uri.EscapeDataString(escapeableChar));
            }

            return value;
        }
    }
}
