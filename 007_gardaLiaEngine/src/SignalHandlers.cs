/*
 * Gives four handler classes the same constructor. The base constructor takes the delegate first,
 * then a native function pointer made from it is connected to the given signal, and the connection
 * returned is kept in m_signalConnection.
 */
using System.Runtime.InteropServices;

namespace gardaLia.Engine
{
    // Each handler connects its delegate's function pointer to a native signal; Dispose disconnects it.
    internal partial class IntSignalHandler
    {
        public unsafe IntSignalHandler(Delegate del, CstiSignal* signal) : base(del)
        {
            // A pointer from GetFunctionPointerForDelegate does not keep del alive. The delegate
            // must stay referenced for as long as the signal can call it, or the call lands on a
            // collected delegate.
            m_signalConnection = signal->Connect(Marshal.GetFunctionPointerForDelegate(del));
        }
    }

    internal partial class LongSignalHandler
    {
        public unsafe LongSignalHandler(Delegate del, CstiSignal* signal) : base(del)
        {
            m_signalConnection = signal->Connect(Marshal.GetFunctionPointerForDelegate(del));
        }
    }

    internal partial class ContactErrorSignalHandler
    {
        public unsafe ContactErrorSignalHandler(Delegate del, CstiSignal* signal) : base(del)
        {
            m_signalConnection = signal->Connect(Marshal.GetFunctionPointerForDelegate(del));
        }
    }

    internal partial class BlockListErrorSignalHandler
    {
        public unsafe BlockListErrorSignalHandler(Delegate del, CstiSignal* signal) : base(del)
        {
            m_signalConnection = signal->Connect(Marshal.GetFunctionPointerForDelegate(del));
        }
    }
}
