// Stand-in for the native engine's heap: one arena of 4-byte slots, so that an opaque object's
// pointer is stable, its low 32 bits are unique ((int)pCall keys), and each slot holds a 32-bit
// handle to the managed object that does the work.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace StandIn
{
    public static unsafe class Handles
    {
        const int Slots = 1 << 16;
        static readonly int* arena = (int*)NativeMemory.AllocZeroed(Slots * 4);
        static readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        static readonly Stack<int> freed = new Stack<int>();
        static int next = 1;

        /// <summary>Places a new opaque object for <paramref name="backend"/>; returns its pointer.</summary>
        public static T* New<T>(object backend) where T : unmanaged
        {
            lock (objects)
            {
                if (freed.Count == 0 && next == Slots) throw new OutOfMemoryException("handle arena full");
                int h = freed.Count > 0 ? freed.Pop() : next++;
                arena[h] = h;
                objects[h] = backend;
                return (T*)(arena + h);
            }
        }
        public static T* Ptr<T>(int h) where T : unmanaged { return h == 0 ? null : (T*)(arena + h); }
        /// <summary>The handle a pointer stands for (the 32-bit value AppNotify carries).</summary>
        public static uint Of(void* p) { return p == null ? 0u : (uint)((int*)p - arena); }
        public static B Get<B>(int h) where B : class { lock (objects) return objects.TryGetValue(h, out object o) ? o as B : null; }
        public static void Free(int h) { lock (objects) if (objects.Remove(h)) freed.Push(h); }
    }

    /// <summary>std::string contents: inline up to 15 bytes, else in a string heap found by handle.</summary>
    public static unsafe class Strings
    {
        static readonly List<IntPtr> heap = new List<IntPtr> { IntPtr.Zero };

        public static sbyte* CStr(std.fq* s)
        {
            if (s->_res <= 15) return (sbyte*)s->_buf;
            int h = *(int*)s->_buf;
            lock (heap) return (sbyte*)heap[h];
        }
        public static string Read(void* s) { return new string(CStr((std.fq*)s)); }
        public static void Write(void* p, string value)
        {
            std.fq* s = (std.fq*)p;
            byte[] b = System.Text.Encoding.UTF8.GetBytes(value ?? "");
            s->_size = b.Length;
            if (b.Length <= 15)
            {
                s->_res = 15;
                for (int i = 0; i < 16; i++) s->_buf[i] = i < b.Length ? b[i] : (byte)0;
                return;
            }
            byte* mem = (byte*)NativeMemory.AllocZeroed((nuint)b.Length + 1);
            Marshal.Copy(b, 0, (IntPtr)mem, b.Length);
            lock (heap)
            {
                // A string that already had heap text gives its slot to the new text.
                int h = s->_res > 15 ? *(int*)s->_buf : 0;
                if (h > 0 && h < heap.Count) { NativeMemory.Free((void*)heap[h]); heap[h] = (IntPtr)mem; }
                else { *(int*)s->_buf = heap.Count; heap.Add((IntPtr)mem); }
            }
            s->_res = b.Length;
        }
        /// <summary>Frees a std::string made with New, heap text included.</summary>
        public static void Free(void* p)
        {
            std.fq* s = (std.fq*)p;
            if (s->_res > 15)
                lock (heap) { int h = *(int*)s->_buf; NativeMemory.Free((void*)heap[h]); heap[h] = IntPtr.Zero; }
            NativeMemory.Free(p);
        }
        /// <summary>A new std::string in native memory (24 bytes), as a callback hands it over.</summary>
        public static T* New<T>(string value) where T : unmanaged
        {
            void* p = NativeMemory.AllocZeroed(24);
            Write(p, value);
            return (T*)p;
        }
    }
}
