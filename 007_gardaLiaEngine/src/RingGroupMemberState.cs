/*
 * Member states 0 to 4; Accepted and Active share value 1.
 */
namespace gardaLia.Engine
{
public enum RingGroupMemberState
{
Unknown = 0,
Active = 1,
Pending = 2,
Accepted = Active,
Ready = 3,
Invalid = 4,
}
}
#pragma warning disable 1591
#pragma warning restore 1591
