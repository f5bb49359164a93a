using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Threading;

namespace gardaLia.Trace
{
	/// <summary>
	/// Turns System.Diagnostics trace output into TraceEvents for the trace window. Write calls
	/// are gathered until WriteLine ends the line.
	/// </summary>
	public class CustomTraceListener : TraceListener
	{
		private readonly Dispatcher _dispatcher;
		private readonly StringBuilder _pending = new StringBuilder();

		public CustomTraceListener()
		{
			_dispatcher = Dispatcher.CurrentDispatcher;
		}

		public event Action<TraceEvent> TraceEventReceived;

		/// <summary>
		/// The dispatcher of the thread that created the listener, where the window lives.
		/// </summary>
		public Dispatcher GetDispatcher()
		{
			return _dispatcher;
		}

		public override void Write(string message)
		{
			lock (_pending)
				_pending.Append(message);
		}

		public override void WriteLine(string message)
		{
			WriteLine(message, String.Empty);
		}

		public override void WriteLine(string message, string category)
		{
			string text;
			lock (_pending)
			{
				text = _pending.Append(message).ToString();
				_pending.Clear();
			}
			TraceEventReceived?.Invoke(new TraceEvent(category, text));
		}
	}
}
