namespace gardaLia.Engine
{
	/// <summary>
	/// Has no members yet; the constructor only allows instances to be created.
	/// </summary>
	public class RingGroupManager
	{
		public RingGroupManager()
		{
		}
	}
}
