/*
 * Plain data on a ring group and this user's membership in it.
 */
namespace gardaLia.Engine
{
	public class RingGroupInfo
	{
		public string Description;
		public string LocalNumber;
		public string TollFreeNumber;
		public RingGroupMemberState State;
		public bool IsTheCreator;
	}
}
