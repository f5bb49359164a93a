// Stand-in for the native CstiSignal: a list of connected function pointers, raised by calling each.
// Also the shared_ptr control blocks (reference counts by handle).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public partial struct CstiSignal
{
    /// <summary>Connects a callback; the returned 40-byte connection is released with bdm + delete.</summary>
    public unsafe CstiSignalConnection* Connect(IntPtr callback)
    {
        StandIn.Signals.Slots s = StandIn.Handles.Get<StandIn.Signals.Slots>(_h);
        var c = (CstiSignalConnection*)NativeMemory.AllocZeroed(40);
        c->_signal = _h;
        lock (s) { c->_slot = s.Next++; s.Callbacks[c->_slot] = callback; }
        return c;
    }
}

namespace StandIn
{
    public static unsafe class Signals
    {
        public class Slots { public int Next = 1; public readonly Dictionary<int, IntPtr> Callbacks = new Dictionary<int, IntPtr>(); }

        public static CstiSignal* New() { return Handles.New<CstiSignal>(new Slots()); }

        public static void Disconnect(CstiSignalConnection* c)
        {
            Slots s = Handles.Get<Slots>(c->_signal);
            if (s != null) lock (s) s.Callbacks.Remove(c->_slot);
        }

        /// <summary>Calls every connected function pointer with the given invoker.</summary>
        public static void Raise(CstiSignal* signal, Action<IntPtr> invoke)
        {
            Slots s = Handles.Get<Slots>(signal->_h);
            if (s == null) return;
            IntPtr[] fns;
            lock (s) { fns = new IntPtr[s.Callbacks.Count]; s.Callbacks.Values.CopyTo(fns, 0); }
            foreach (IntPtr fn in fns) invoke(fn);
        }
        public static void Raise(CstiSignal* signal, int value) { Raise(signal, fn => ((delegate* unmanaged<int, void>)fn)(value)); }
        public static void Raise(CstiSignal* signal, long value) { Raise(signal, fn => ((delegate* unmanaged<long, void>)fn)(value)); }
        public static void Raise(CstiSignal* signal, int response, int result) { Raise(signal, fn => ((delegate* unmanaged<int, int, void>)fn)(response, result)); }
        public static void Raise(CstiSignal* signal, int response, int result, uint requestId, string itemId)
        {
            Raise(signal, fn =>
            {
                var s = Strings.New<std.cp>(itemId);
                ((delegate* unmanaged<int, int, uint, std.cp*, void>)fn)(response, result, requestId, s);
                Strings.Free(s);
            });
        }
    }

    /// <summary>shared_ptr control blocks: a count per handle.</summary>
    public static unsafe class Shared
    {
        static readonly Dictionary<int, int> counts = new Dictionary<int, int>();
        static int next = 1;

        public static int NewRep() { lock (counts) { counts[next] = 1; return next++; } }
        public static void AddRef(int rep) { lock (counts) if (counts.ContainsKey(rep)) counts[rep]++; }
        public static void Release(int rep) { lock (counts) if (counts.TryGetValue(rep, out int n) && (counts[rep] = n - 1) <= 0) counts.Remove(rep); }
        public static int Count(int rep) { lock (counts) return counts.TryGetValue(rep, out int n) ? n : 0; }
        /// <summary>Copy-assign: the target takes the source's object and a reference to its block.</summary>
        public static void Assign(int* target, int* source)
        {
            if (source[1] != 0) AddRef(source[1]);
            if (target[1] != 0) Release(target[1]);
            target[0] = source[0];
            target[1] = source[1];
        }
    }
}
