/*
 * Adds an empty public constructor to the partial RingGroupManager class.
 */
namespace gardaLia.Engine
{
	public partial class RingGroupManager
	{
		public RingGroupManager()
		{
		}
	}
}
