// Stand-in for Direct3D 9 (d3d9.dll: Direct3DCreate9, IDirect3D9, IDirect3DDevice9 and the surface,
// texture, vertex buffer and pixel shader objects) as the DirectX playback classes use it. Objects
// keep their sizes and texture memory; a scene draws nothing, the device only counts presented frames
// (FramesDrawn), which a render target reaches through its Device. A render target handed to code
// outside the playback classes (WPF's D3DImage) answers its COM calls with a refusal.
using System;
using System.Runtime.InteropServices;

public unsafe struct IDirect3D9
{
    public int _refs;
    public const uint D3D_SDK_VERSION = 32;

    public static IDirect3D9* Direct3DCreate9(uint sdkVersion)
    {
        if (sdkVersion != D3D_SDK_VERSION) return null;
        var p = D3D.New<IDirect3D9>(); p->_refs = 1; return p;
    }
    public int CreateDevice(IntPtr focusWindow, uint width, uint height, IDirect3DDevice9** device)
    {
        if (width == 0 || height == 0) return D3D.D3DERR_INVALIDCALL;
        var d = D3D.New<IDirect3DDevice9>(); d->_refs = 1; d->Window = focusWindow; d->Width = width; d->Height = height;
        *device = d; return 0;
    }
    public uint Release() => D3D.Release(ref _refs, ref this);
}

public unsafe struct IDirect3DDevice9
{
    public int _refs;
    public IntPtr Window;
    public uint Width, Height;
    public int InScene, FramesDrawn;
    public IDirect3DTexture9* Texture0, Texture1, Texture2;

    public int CreateRenderTarget(uint width, uint height, IDirect3DSurface9** surface)
    {
        if (width == 0 || height == 0) return D3D.D3DERR_INVALIDCALL;
        // The surface gets the refusing method table, so COM calls made through it fail, while a
        // Direct3D 9 surface answers QueryInterface and counts AddRef and Release.
        var s = D3D.New<IDirect3DSurface9>(); s->lpVtbl = D3D.RefusingVtbl; s->_refs = 1; s->Width = width; s->Height = height;
        fixed (IDirect3DDevice9* self = &this) s->Device = self;
        *surface = s; return 0;
    }
    public int CreateTexture(uint width, uint height, int bytesPerTexel, IDirect3DTexture9** texture)
    {
        if (width == 0 || height == 0) return D3D.D3DERR_INVALIDCALL;
        var t = D3D.New<IDirect3DTexture9>(); t->_refs = 1; t->Width = width; t->Height = height; t->Pitch = (int)width * bytesPerTexel;
        t->Bits = (byte*)NativeMemory.AllocZeroed((nuint)(t->Pitch * height));
        *texture = t; return 0;
    }
    public int CreateVertexBuffer(uint length, IDirect3DVertexBuffer9** buffer)
    {
        var b = D3D.New<IDirect3DVertexBuffer9>(); b->_refs = 1; b->Length = length; *buffer = b; return 0;
    }
    public int CreatePixelShader(uint* function, uint length, IDirect3DPixelShader9** shader)
    {
        if (function == null || length == 0) return D3D.D3DERR_INVALIDCALL;
        var s = D3D.New<IDirect3DPixelShader9>(); s->_refs = 1; s->Length = length; *shader = s; return 0;
    }
    /// <summary>
    /// Only stages 0 to 2 are kept and any other stage fails, where Direct3D 9 accepts each sampler
    /// stage of the device; the texture is also stored without an AddRef, which Direct3D 9 does on
    /// SetTexture.
    /// </summary>
    public int SetTexture(uint stage, IDirect3DTexture9* texture)
    {
        if (stage == 0) Texture0 = texture; else if (stage == 1) Texture1 = texture; else if (stage == 2) Texture2 = texture; else return D3D.D3DERR_INVALIDCALL;
        return 0;
    }
    public int BeginScene() { if (InScene != 0) return D3D.D3DERR_INVALIDCALL; InScene = 1; return 0; }
    /// <summary>
    /// A frame counts at EndScene here, while Direct3D 9 shows a frame only on Present.
    /// </summary>
    public int EndScene() { if (InScene == 0) return D3D.D3DERR_INVALIDCALL; InScene = 0; FramesDrawn++; return 0; }
    public uint Release() => D3D.Release(ref _refs, ref this);
}

public unsafe struct IDirect3DSurface9 { public void** lpVtbl; public int _refs; public uint Width, Height; public IDirect3DDevice9* Device; public uint Release() => D3D.Release(ref _refs, ref this); }
public unsafe struct IDirect3DVertexBuffer9 { public int _refs; public uint Length; public uint Release() => D3D.Release(ref _refs, ref this); }
public unsafe struct IDirect3DPixelShader9 { public int _refs; public uint Length; public uint Release() => D3D.Release(ref _refs, ref this); }

public unsafe struct IDirect3DTexture9
{
    public int _refs;
    public uint Width, Height;
    public int Pitch;
    public byte* Bits;

    public int LockRect(int* pitch, void** bits) { *pitch = Pitch; *bits = Bits; return 0; }
    public int UnlockRect() => 0;
    public uint Release()
    {
        if (_refs == 1) NativeMemory.Free(Bits);
        return D3D.Release(ref _refs, ref this);
    }
}

internal static unsafe class D3D
{
    public const int D3DERR_INVALIDCALL = unchecked((int)0x8876086C);
    const int E_NOINTERFACE = unchecked((int)0x80004002);

    /// <summary>
    /// A COM method table of which QueryInterface finds no interface, AddRef and Release keep the
    /// object, and every other method fails (x64 and ARM64 callers clear their own arguments).
    /// </summary>
    public static readonly void** RefusingVtbl = NewRefusingVtbl();

    static void** NewRefusingVtbl()
    {
        const int slots = 64;
        var table = (void**)NativeMemory.Alloc((nuint)(slots * sizeof(void*)));
        table[0] = (delegate* unmanaged[Stdcall]<void*, Guid*, void**, int>)&QueryInterface;
        table[1] = table[2] = (delegate* unmanaged[Stdcall]<void*, uint>)&Keep;
        for (int i = 3; i < slots; i++) table[i] = (delegate* unmanaged[Stdcall]<void*, int>)&Refuse;
        return table;
    }

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvStdcall) })]
    static int QueryInterface(void* self, Guid* iid, void** result) { if (result != null) *result = null; return E_NOINTERFACE; }

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvStdcall) })]
    static uint Keep(void* self) => 1;

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvStdcall) })]
    static int Refuse(void* self) => E_NOINTERFACE;

    public static T* New<T>() where T : unmanaged => (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));
    public static uint Release<T>(ref int refs, ref T self) where T : unmanaged
    {
        int left = --refs;
        if (left == 0) fixed (T* p = &self) NativeMemory.Free(p);
        return (uint)left;
    }
}
