/*
 * Base for directory searches. Callers register attributes with AddProperty and may set the sort
 * keys, then call Search. Search runs the subclass's RunSearch and keeps a copy of its results in
 * Results. Search returns this object itself, so disposing it, as a using block does, empties
 * Results but keeps the connection open. TearDown is the separate step that releases the
 * subclass's resources.
 */
using System;
using System.Collections.Generic;
using gardaLia.Engine;

namespace gardaLia.Helpers.LDAP
{
    /// <summary>
    /// A directory search: the attributes to fetch, the sort order, and the results of the last
    /// search, which stay readable until the object Search returned is disposed.
    /// </summary>
    public abstract class LdapSearcher : IDisposable
    {
        protected readonly List<string> Properties = new List<string>();

        protected List<LdapSearchResult> results = new List<LdapSearchResult>();

        public string OrderBy { get; set; }

        public string OrderThenBy { get; set; }

        public IEnumerable<LdapSearchResult> Results
        {
            get { return results; }
        }

        public void AddProperty(string propertyName)
        {
            // Duplicates are dropped, so adding the same attribute twice sends it once.
            if (!Properties.Contains(propertyName))
                Properties.Add(propertyName);
        }

        public IDisposable Search(string searchBase, string filter, LdapSearchScope scope)
        {
            return Search(searchBase, filter, scope, null);
        }

        public IDisposable Search(string searchBase, string filter, LdapSearchScope scope, TimeSpan? timeout)
        {
            results = new List<LdapSearchResult>(RunSearch(searchBase, filter, scope, timeout));
            return this;
        }

        protected abstract IEnumerable<LdapSearchResult> RunSearch(string searchBase, string filter, LdapSearchScope scope, TimeSpan? timeout);

        public void Dispose()
        {
            results = new List<LdapSearchResult>();
        }

        public abstract void TearDown();
    }
}
