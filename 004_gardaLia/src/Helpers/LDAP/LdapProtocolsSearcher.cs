/*
 * Implements LdapSearcher's RunSearch over an LdapConnection that each constructor opens with LDAP
 * version 3 and the chosen SSL setting. A search sends one SearchRequest and asks for server
 * paging. When OrderBy is set it also asks for server-side sorting. Every returned entry is then
 * copied into an LdapSearchResult whose attributes are read as strings. TearDown disposes the
 * connection, so it belongs after the last search.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Net;
using gardaLia.Engine;

namespace gardaLia.Helpers.LDAP
{
    /// <summary>
    /// Searches an LDAP server through System.DirectoryServices.Protocols, one page per search,
    /// sorted on the server by OrderBy and OrderThenBy.
    /// </summary>
    public class LdapProtocolsSearcher : LdapSearcher
    {
        /// <summary>
        /// Sent as the page size of the paging control. The cookie of the response is not followed,
        /// so only the entries of that single response are returned.
        /// </summary>
        private const int PageSize = 100;

        private readonly LdapConnection connection;

        /// <summary>
        /// For a directory that requires authentication, binds with the Windows identity when the
        /// settings ask for it; otherwise anonymously. SSL follows LDAPServerUseSSL.
        /// </summary>
        public LdapProtocolsSearcher(string server, bool requiresAuthentication, int port)
            : this(server, PropertyManager.LDAPServerUseSSL.Value, port, requiresAuthentication && PropertyManager.LDAPUseWindowsIdentity.Value ? AuthType.Negotiate : AuthType.Anonymous, null)
        {
        }

        /// <summary>
        /// Simple bind with an explicit user name and password, whatever the Windows-identity
        /// setting says.
        /// </summary>
        public LdapProtocolsSearcher(string server, bool useSsl, string userName, string password, int port)
            : this(server, useSsl, port, AuthType.Basic, new NetworkCredential(userName, password))
        {
        }

        private LdapProtocolsSearcher(string server, bool useSsl, int port, AuthType authType, NetworkCredential credential)
        {
            connection = new LdapConnection(new LdapDirectoryIdentifier(server, port), credential, authType);
            // Set explicitly because the paged-results and sort controls added in RunSearch are
            // LDAPv3 extensions.
            connection.SessionOptions.ProtocolVersion = 3;
            connection.SessionOptions.SecureSocketLayer = useSsl;
        }

        protected override IEnumerable<LdapSearchResult> RunSearch(string searchBase, string filter, LdapSearchScope scope, TimeSpan? timeout)
        {
            // A null filter becomes (objectClass=*), which matches every entry. The attribute list
            // is whatever AddProperty collected on the base class.
            SearchRequest request = new SearchRequest(searchBase, filter ?? "(objectClass=*)", ToSearchScope(scope), Properties.ToArray());
            // A base search reads a single entry, so paging and sorting are left off.
            if (scope != LdapSearchScope.Base)
            {
                request.Controls.Add(new PageResultRequestControl(PageSize));
                if (!string.IsNullOrWhiteSpace(OrderBy))
                {
                    List<SortKey> keys = new List<SortKey> { new SortKey(OrderBy, null, false) };
                    if (!string.IsNullOrWhiteSpace(OrderThenBy))
                        keys.Add(new SortKey(OrderThenBy, null, false));
                    // Marked not critical, so a server that cannot sort still answers, only
                    // unsorted. Both keys sort ascending with the server's default matching rule.
                    request.Controls.Add(new SortRequestControl(keys.ToArray()) { IsCritical = false });
                }
            }
            // Without a timeout the connection's own default timeout applies.
            SearchResponse response = (SearchResponse)(timeout.HasValue ? connection.SendRequest(request, timeout.Value) : connection.SendRequest(request));
            List<LdapSearchResult> found = new List<LdapSearchResult>();
            foreach (SearchResultEntry entry in response.Entries)
            {
                Dictionary<string, string[]> properties = new Dictionary<string, string[]>();
                foreach (string name in entry.Attributes.AttributeNames)
                {
                    // Each value is requested as a string. LdapSearchResult later looks these
                    // names up without regard to case.
                    properties[name] = (string[])entry.Attributes[name].GetValues(typeof(string));
                }
                found.Add(new LdapSearchResult(entry.DistinguishedName, properties));
            }
            return found;
        }

        /// <summary>
        /// Any scope other than Base and OneLevel searches the whole subtree.
        /// </summary>
        private static SearchScope ToSearchScope(LdapSearchScope scope)
        {
            switch (scope)
            {
                case LdapSearchScope.Base:
                    return SearchScope.Base;
                case LdapSearchScope.OneLevel:
                    return SearchScope.OneLevel;
                default:
                    return SearchScope.Subtree;
            }
        }

        public override void TearDown()
        {
            connection.Dispose();
        }
    }
}
