using System.Collections.Generic;
using System.Linq;

namespace gardaLia.Helpers.LDAP
{
    /// <summary>
    /// One directory entry of a search: its distinguished name and the attribute values asked for.
    /// </summary>
    public class LdapSearchResult
    {
        private readonly Dictionary<string, string[]> properties;

        public LdapSearchResult(string path, Dictionary<string, string[]> properties)
        {
            Path = path;
            this.properties = new Dictionary<string, string[]>(properties, System.StringComparer.OrdinalIgnoreCase);
        }

        public string Path { get; private set; }

        /// <summary>
        /// The first value of the attribute, or null when the entry has none or no name is given.
        /// </summary>
        public string GetString(string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName) || !properties.TryGetValue(propertyName, out string[] values))
                return null;
            return values.FirstOrDefault();
        }
    }
}
