namespace gardaLia.Engine
{
/// <summary>
/// Unknown is zero, so a default-initialized field reads as Unknown rather than Active.
/// </summary>
public enum RingGroupMemberState
{
Unknown = 0,
Active = 1,
Pending = 2,
}
}
#pragma warning disable 1591
#pragma warning restore 1591
