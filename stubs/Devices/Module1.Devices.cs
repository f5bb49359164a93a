// Stand-in for the Windows functions the mixed-mode device code called directly: ole32
// (CoInitializeEx, CoTaskMemFree, IUnknown::Release), mfplat (MFStartup, MFShutdown) and the
// kernel32 LoadLibraryW of the message-table module. It keeps the start counts and frees what it is given.
using System;
using System.Runtime.InteropServices;
using System.Threading;

internal unsafe partial class Module1
{
    internal const uint MF_VERSION = 0x00020070;
    private const int MF_E_BAD_STARTUP_VERSION = unchecked((int)0xC00D36E3);
    internal static int MFStartupCount;
    internal static int ComInitializeCount;

    internal static int CoInitializeEx(void* reserved, uint coInit)
    {
        // The count is shared by the whole process and coInit is ignored, so only the first call
        // anywhere gets S_OK; Windows counts per thread and gives RPC_E_CHANGED_MODE for another
        // apartment model.
        return Interlocked.Increment(ref ComInitializeCount) == 1 ? 0 : 1;   // S_OK, then S_FALSE
    }

    internal static int MFStartup(uint version, uint flags)
    {
        if (version != MF_VERSION) return MF_E_BAD_STARTUP_VERSION;
        Interlocked.Increment(ref MFStartupCount);
        return 0;
    }

    internal static int MFShutdown()
    {
        Interlocked.Decrement(ref MFStartupCount);
        return 0;
    }

    internal static void CoTaskMemFree(void* p)
    {
        if (p != null) NativeMemory.Free(p);
    }

    /// <summary>IUnknown::Release of a stand-in interface, which has one owner.</summary>
    internal static void ReleaseInterface(void* p)
    {
        // The memory is freed at once, unlike IUnknown::Release, which frees only when the count
        // reaches zero.
        if (p != null) NativeMemory.Free(p);
    }

    /// <summary>LoadLibraryW of a message-table module: the stand-in has none to load, so it gives null (FreeLibrary accepts null).</summary>
    internal static HINSTANCE__* LoadLibraryW(string name)
    {
        return null;
    }
}

public struct HINSTANCE__ { }

/// <summary>The CRT, Win32 and Media Foundation functions the dead Module1 helpers call.</summary>
internal unsafe partial class Module1
{
    private static readonly System.Collections.Generic.Dictionary<int, System.Collections.Generic.LinkedList<System.IntPtr>> s_lists = new();
    private static readonly System.Collections.Generic.Dictionary<(int, System.Guid), ulong> s_attributes = new();
    private static int s_nextHandle;

    internal static void* @new(uint size) => NativeMemory.Alloc(size == 0 ? 1 : size);
    internal static void bdq(void* p, uint size) => NativeMemory.Free(p);
    internal static void* memcpy(void* dst, void* src, uint count) { System.Buffer.MemoryCopy(src, dst, count, count); return dst; }
    internal static void bcr() => throw new System.ArgumentOutOfRangeException(null, "string too long");
    internal static void _invoke_watson(sbyte* expression, sbyte* function, sbyte* file, uint line, uint reserved) => System.Environment.FailFast("invalid parameter");
    /// <summary>Empty narrow string: size 0, capacity 15, text inline.</summary>
    internal static void bbt(std.ia* s) { *(int*)((byte*)s + 16) = 0; *(int*)((byte*)s + 20) = 15; *(byte*)s = 0; }
    /// <summary>Empty wide string: size 0, capacity 7, text inline.</summary>
    internal static void bax(std.id* s) { *(int*)((byte*)s + 16) = 0; *(int*)((byte*)s + 20) = 7; *(char*)s = '\0'; }
    internal static void bdz(std.exception* e) { }
    // Closure destructors: the closures hold no owned state.
    internal static void ati(gardaLia.Players.br.__l2.gs* p) { }
    internal static void atf(gardaLia.Players.bt.__l2.gr* p) { }
    internal static void atc(gardaLia.Players.bu.__l2.gq* p) { }
    internal static void asz(gardaLia.Players.bq.__l2.gp* p) { }
    internal static void asw(gardaLia.Players.bp.__l2.go* p) { }
    internal static void ask(gardaLia.Players.bv.__l2.gm* p) { }
    internal static uint amp(IUnknown* p) => (uint)System.Threading.Interlocked.Increment(ref p->_refs);
    /// <summary>
    /// A result outside the int range does not give -1 here, as it does in Windows MulDiv.
    /// </summary>
    internal static int MulDiv(int number, int numerator, int denominator) => denominator == 0 ? -1 : (int)System.Math.Round((long)number * numerator / (double)denominator);
    internal static int GetClientRect(HWND__* hwnd, tagRECT* rect)
    {
        if (hwnd == null) return 0;
        *rect = new tagRECT { right = hwnd->width, bottom = hwnd->height };
        return 1;
    }
    internal static int IsRectEmpty(tagRECT* r) => r->right <= r->left || r->bottom <= r->top ? 1 : 0;
    internal static int MFSetAttribute2UINT32asUINT64(IMFAttributes* attributes, _GUID* key, uint high, uint low)
    {
        lock (s_attributes)
        {
            if (attributes->_h == 0) attributes->_h = System.Threading.Interlocked.Increment(ref s_nextHandle);
            s_attributes[(attributes->_h, *(System.Guid*)key)] = Pack2UINT32AsUINT64(high, low);
        }
        return 0;
    }
    internal static int MFGetAttribute2UINT32asUINT64(IMFAttributes* attributes, _GUID* key, uint* high, uint* low)
    {
        ulong value;
        lock (s_attributes)
            if (!s_attributes.TryGetValue((attributes->_h, *(System.Guid*)key), out value))
                return unchecked((int)0xC00D36E6);   // MF_E_ATTRIBUTENOTFOUND
        Unpack2UINT32AsUINT64(value, high, low);
        return 0;
    }
    /// <summary>The scheduler's timer: presents (here: releases) the next queued sample.</summary>
    internal static int bin(DX11VideoRenderer.CScheduler* scheduler, IMFAsyncResult* result)
    {
        IMFSample* sample;
        if (DequeueSample((DX11VideoRenderer.db*)((byte*)scheduler + 20), &sample) == 0 && sample != null)
            System.Threading.Interlocked.Decrement(ref sample->_refs);
        return 0;
    }
    /// <summary>
    /// Both report success for any non-null handle without cancelling or closing anything.
    /// </summary>
    internal static int CancelWaitableTimer(void* timer) => timer != null ? 1 : 0;
    internal static int CloseHandle(void* handle) => handle != null ? 1 : 0;
    internal static uint timeEndPeriod(uint period) => 0;
    internal static void bio(IMFClock** clock)
    {
        if (*(int*)clock != 0) { System.Threading.Interlocked.Decrement(ref ((IMFClock*)*(int*)clock)->_refs); *(int*)clock = 0; }
    }
    /// <summary>
    /// The owning thread is not recorded, so entering again on the same thread spins forever, while
    /// a Windows critical section lets its owner enter again.
    /// </summary>
    internal static void EnterCriticalSection(_RTL_CRITICAL_SECTION* cs)
    {
        while (System.Threading.Interlocked.CompareExchange(ref cs->_owner, 1, 0) != 0) System.Threading.Thread.Yield();
    }
    internal static void LeaveCriticalSection(_RTL_CRITICAL_SECTION* cs) => System.Threading.Volatile.Write(ref cs->_owner, 0);
    private static System.Collections.Generic.LinkedList<System.IntPtr> List(da* list)
    {
        lock (s_lists)
        {
            if (list->_h == 0) list->_h = System.Threading.Interlocked.Increment(ref s_nextHandle);
            if (!s_lists.TryGetValue(list->_h, out var l)) s_lists[list->_h] = l = new System.Collections.Generic.LinkedList<System.IntPtr>();
            return l;
        }
    }
    internal static void bjm(da* list) { List(list).Clear(); list->_size = 0; }
    internal static int bjk(da* list, IMFSample* sample) { List(list).AddLast((System.IntPtr)sample); list->_size++; return 0; }
    internal static bool bjh(da* list) => List(list).Count == 0;
    internal static int bjj(da* list, IMFSample** sample)
    {
        var l = List(list);
        if (l.Count == 0) return unchecked((int)0x8000FFFF);
        *sample = (IMFSample*)l.First.Value; l.RemoveFirst(); list->_size--;
        return 0;
    }
    internal static int bjl(da* list, IMFSample* sample) { List(list).AddFirst((System.IntPtr)sample); list->_size++; return 0; }
}
