using gardaLia.Engine;

namespace gardaLia
{
    /// <summary>The count signal of new video-center messages, connected for MessageManager.</summary>
    internal class ci : IntSignalHandler
    {
        public unsafe ci(IntSignalHandler.Delegate del, CstiSignal* signal) : base(del, signal) { }
    }

    /// <summary>The time signal of the last viewed video-center message.</summary>
    internal class ck : LongSignalHandler
    {
        public unsafe ck(LongSignalHandler.Delegate del, CstiSignal* signal) : base(del, signal) { }
    }
}
