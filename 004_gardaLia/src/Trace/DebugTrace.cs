namespace gardaLia.Trace
{
	/// <summary>
	/// One native debug trace as saved to and read from a trace configuration file (.dtxml).
	/// </summary>
	public class DebugTrace
	{
		public string TraceName { get; set; }
		public string Description { get; set; }
		public int Level { get; set; }
	}
}
