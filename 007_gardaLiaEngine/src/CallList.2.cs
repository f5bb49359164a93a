namespace gardaLia.Engine
{
public delegate void CallListEvent(CallList callList);
/// <summary>
/// Starts at 3 after Unknown, so 1 and 2 are unused values.
/// </summary>
public enum CallListType
{
Unknown = 0,
Answered = 3,
Missed = 4,
Dialed = 5,
Contact = 6,
Blocked = 7,
Recent = 8,
}
public enum LdapSearchScope
{
Base,
OneLevel,
Subtree
}
}
#pragma warning restore 1591
