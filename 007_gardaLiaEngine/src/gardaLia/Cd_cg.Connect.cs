using System.Runtime.InteropServices;

namespace gardaLia
{
	// Each wrapper holds the shared pointer a native signal posts, and hands itself to its
	// callback through the event queue.
	internal unsafe partial class cd
	{
		private SignalDelegate m_signalDelegate;

		public cd(CallbackDelegate callback, CstiSignal* signal)
		{
			m_pointer = (std.cw*)Module1.@new(8u);
			m_callbackDelegate = callback;
			m_signalDelegate = handlePost;
			signal->Connect(Marshal.GetFunctionPointerForDelegate(m_signalDelegate));
		}

		/// <summary>The shared pointer last posted by the signal.</summary>
		public std.cw* Pointer { get { return m_pointer; } }
	}

	internal unsafe partial class ce
	{
		private SignalDelegate m_signalDelegate;

		public ce(CallbackDelegate callback, CstiSignal* signal)
		{
			m_pointer = (std.cx*)Module1.@new(8u);
			m_callbackDelegate = callback;
			m_signalDelegate = handlePost;
			signal->Connect(Marshal.GetFunctionPointerForDelegate(m_signalDelegate));
		}

		/// <summary>The shared pointer last posted by the signal.</summary>
		public std.cx* Pointer { get { return m_pointer; } }
	}

	internal unsafe partial class cf
	{
		private SignalDelegate m_signalDelegate;

		public cf(CallbackDelegate callback, CstiSignal* signal)
		{
			m_pointer = (std.cy*)Module1.@new(8u);
			m_callbackDelegate = callback;
			m_signalDelegate = handlePost;
			signal->Connect(Marshal.GetFunctionPointerForDelegate(m_signalDelegate));
		}

		/// <summary>The shared pointer last posted by the signal.</summary>
		public std.cy* Pointer { get { return m_pointer; } }
	}

	internal unsafe partial class cg
	{
		private SignalDelegate m_signalDelegate;

		public cg(CallbackDelegate callback, CstiSignal* signal)
		{
			m_pointer = (std.cz*)Module1.@new(8u);
			m_callbackDelegate = callback;
			m_signalDelegate = handlePost;
			signal->Connect(Marshal.GetFunctionPointerForDelegate(m_signalDelegate));
		}

		/// <summary>The shared pointer last posted by the signal.</summary>
		public std.cz* Pointer { get { return m_pointer; } }
	}
}
