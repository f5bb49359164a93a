/*
 * Declares the call-list callback plus list-type and LDAP-scope enums whose aliases reuse existing
 * numbers rather than adding new ones.
 */
namespace gardaLia.Engine
{
public delegate void CallListEvent(CallList callList);
public enum CallListType
{
Unknown = 0,
Answered = 3,
Missed = 4,
Dialed = 5,
Contact = 6,
Blocked = 7,
Recent = 8,
Received = Answered,
ReceivedCalls = Answered,
MissedCall = Missed,
MissedCalls = Missed,
DialedCalls = Dialed,
Phonebook = Contact,
BlockList = Blocked,
/// <summary>
/// Values 1, 2 and 10 belong to no member, so casting one of them yields an unnamed CallListType.
/// </summary>
Available = 9,
BlockedVP = Blocked,
Business = 11,
Inaccessible = 12,
LDAP = 13,
PrivateContact = 14,
RecentCall = Recent,
}
public enum LdapSearchScope
{
Base,
OneLevel,
Subtree,
LDAP_SCOPE_BASE = Base,
LDAP_SCOPE_ONELEVEL = OneLevel,
LDAP_SCOPE_SUBTREE = Subtree,
}
}
#pragma warning restore 1591
