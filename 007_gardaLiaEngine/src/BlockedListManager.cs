namespace gardaLia.Engine
{
	/// <summary>
	/// Bridged event delegate
	/// </summary>
	public delegate void BlockedListEvent(string itemId);
	/// <summary>
	/// Bridged event delegate
	/// </summary>
	public delegate void CannotDetermineWhichLoginEvent(System.Collections.Generic.List<RingGroupInfo> infoList);
}
