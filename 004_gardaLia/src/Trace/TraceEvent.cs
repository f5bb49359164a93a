using System;

namespace gardaLia.Trace
{
	/// <summary>
	/// One trace line as the CustomTraceListener received it; an uncategorised line has the empty
	/// category.
	/// </summary>
	public class TraceEvent
	{
		public TraceEvent(string category, string message)
		{
			Category = category ?? String.Empty;
			Message = message ?? String.Empty;
			Time = DateTime.Now;
		}

		public string Category { get; private set; }
		public string Message { get; private set; }
		public DateTime Time { get; private set; }

		public override string ToString() => Time.ToString("HH:mm:ss.fff") + " " + Message;
	}
}
