// Stand-in for the Windows functions the mixed-mode device code called directly: ole32
// (CoInitializeEx, CoTaskMemFree, IUnknown::Release), mfplat (MFStartup, MFShutdown) and the
// kernel32 message-table lookup. It keeps the start counts and frees what it is given.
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
        if (p != null) NativeMemory.Free(p);
    }

    /// <summary>LoadLibraryW: a module handle for the message-table lookup.</summary>
    internal static HINSTANCE__* LoadLibraryW(string name)
    {
        var p = (HINSTANCE__*)NativeMemory.Alloc((nuint)sizeof(HINSTANCE__));
        p->_name = name.GetHashCode();
        return p;
    }
}

public struct HINSTANCE__ { internal int _name; }
