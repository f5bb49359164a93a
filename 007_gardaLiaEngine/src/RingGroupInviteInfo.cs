/*
 * Name and phone numbers of a ring group named in an invitation.
 */
namespace gardaLia.Engine
{
	public class RingGroupInviteInfo
	{
		public string RingGroupName;
		public string RingGroupLocalNumber;
		public string RingGroupTollFreeNumber;
	}
}
