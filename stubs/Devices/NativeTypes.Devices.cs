// Stand-in for the native C++ types of the mixed-mode device assembly that only the dead helpers
// in Module1 use: MSVC std::string/wstring (24-byte x86 layout), allocator and exception types,
// lambda closures of the player, the DX11 video renderer's presenter and scheduler, and the
// Win32/Media Foundation/Direct3D 11 structs and interfaces those helpers name. Sizes follow the
// offsets the helpers read; pointer-sized fields hold 32-bit handles.
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 24)] public struct ia { [StructLayout(LayoutKind.Sequential, Size = 16)] public struct _Bxty { } }
    [StructLayout(LayoutKind.Sequential, Size = 24)] public struct id { [StructLayout(LayoutKind.Sequential, Size = 16)] public struct _Bxty { } }
    [StructLayout(LayoutKind.Sequential, Size = 24)] public struct gk { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] public struct gl { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] public struct hk { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] public struct ic { }
    public struct hb { }
    public struct hl { }
    public struct _Container_base0 { }
    public struct _Fake_allocator { }
    public struct _Fake_proxy_ptr_impl { }
    public struct _One_then_variadic_args_t { }
    public struct _Zero_then_variadic_args_t { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] public struct exception { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] public struct bad_alloc { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] public struct bad_array_new_length { }
    public struct bw { public struct __l2 { public struct _Guard_type { public int _node; } } }
}

namespace gardaLia.Players
{
    public struct bp { public struct __l2 { public struct go { public int _this; } } }
    public struct bq { public struct __l2 { public struct gp { public int _this; } } }
    public struct br { public struct __l2 { [StructLayout(LayoutKind.Explicit, Size = 24)] public struct gs { [FieldOffset(0)] public int _this; [FieldOffset(8)] public long _position; [FieldOffset(16)] public byte _scrub; } } }
    public struct bs { public struct __l2 { public struct gt { public int _this; public float _rate; } } }
    public struct bt { public struct __l2 { public struct gr { public int _this; } } }
    public struct bu { public struct __l2 { public struct gq { public int _this; } } }
    public struct bv { public struct __l2 { public struct gm { public int _this; } } }
}

namespace DX11VideoRenderer
{
    [StructLayout(LayoutKind.Sequential, Size = 160)] public struct CPresenter { }
    [StructLayout(LayoutKind.Sequential, Size = 80)] public struct CScheduler { public struct OnTimerAsyncCallback { public int _vtbl; } }
    [StructLayout(LayoutKind.Sequential, Size = 36)] public struct db { }
}

public struct c { [StructLayout(LayoutKind.Sequential, Size = 21)] public struct ih { } }
public struct bl { public struct __clr_placement_new_t { } }
/// <summary>std::list of IMFSample*: a handle to the stand-in's list.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)] public struct da { public int _h; public int _size; }
public struct tagRECT { public int left, top, right, bottom; }
public struct tagSIZE { public int cx, cy; }
public struct _MFOffset { public ushort fract; public short value; }
public struct MFVideoNormalizedRect { public float left, top, right, bottom; }
[StructLayout(LayoutKind.Sequential, Size = 40)] public struct tagBITMAPINFOHEADER { }
[StructLayout(LayoutKind.Sequential, Size = 16)] public struct _GUID { }
[StructLayout(LayoutKind.Sequential, Size = 24)] public struct _RTL_CRITICAL_SECTION { public int _owner; }
[StructLayout(LayoutKind.Sequential, Size = 112)] public struct CAMDDrawMonitorInfo { }
[StructLayout(LayoutKind.Sequential, Size = 16)] public struct CMonitorArray { }
/// <summary>A window: the stand-in keeps its client size.</summary>
public struct HWND__ { public int width, height; }
/// <summary>Reference-counted COM objects of the stand-in: the first word is the count.</summary>
public struct IUnknown { public int _refs; }
public struct IMFAttributes { public int _h; }
public struct IMFSample { public int _refs; }
public struct IMFClock { public int _refs; }
public struct IMFAsyncResult { public int _refs; }
public struct IMFVideoDisplayControl { public int _refs; }
public struct IMFD3DImageHelper { public int _refs; }
public struct IMFNotifyD3DBuffer { public int _refs; }
public struct ID3D11Resource { public int _refs; }
