// Stand-in for the Windows capture and render devices that Media Foundation (MFEnumDeviceSources,
// IMFActivate, IMFSourceReader), DirectShow camera control (IAMCameraControl, IAMVideoProcAmp) and
// WASAPI (IMMDeviceEnumerator) report: one camera with a few formats that delivers blank frames
// in the asked format while started, one microphone and one speaker. Tests may add or remove devices.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using gardaLia.Devices;

public unsafe sealed class MFCaptureDevice
{
    public static readonly List<MFCaptureDevice> Cameras = new List<MFCaptureDevice>
    {
        new MFCaptureDevice("Camera", @"\\?\usb#vid_0000&pid_0001#0#{e5323777-f976-4f5b-9b55-b94699c46e44}\global",
            new[] { (VideoFormat.YUY2, 640, 480, 30), (VideoFormat.YUY2, 1280, 720, 30), (VideoFormat.MJPG, 1280, 720, 30), (VideoFormat.I420, 320, 240, 15) })
    };

    public readonly string FriendlyName;
    public readonly string SymbolicLink;
    public readonly (VideoFormat Format, int Width, int Height, int FrameRate)[] Formats;
    /// <summary>Another program holds the camera: starting fails.</summary>
    public bool InUse;
    /// <summary>IAMCameraControl and IAMVideoProcAmp ranges: property -> {min, max, step, default, caps}; values: property -> {value, flags}.</summary>
    public readonly Dictionary<int, int[]> CameraControlRanges = new Dictionary<int, int[]>
    {
        [3] = new[] { 100, 400, 1, 100, 2 }, [4] = new[] { -11, -2, 1, -6, 3 }, [6] = new[] { 0, 250, 5, 0, 3 }, [19] = new[] { 0, 1, 1, 1, 2 }
    };
    public readonly Dictionary<int, int[]> VideoProcAmpRanges = new Dictionary<int, int[]>
    {
        [0] = new[] { 0, 255, 1, 128, 2 }, [1] = new[] { 0, 255, 1, 32, 2 }, [3] = new[] { 0, 100, 1, 64, 2 },
        [4] = new[] { 0, 7, 1, 3, 2 }, [7] = new[] { 2800, 6500, 10, 4600, 3 }
    };
    public readonly Dictionary<int, int[]> CameraControlValues = new Dictionary<int, int[]>();
    public readonly Dictionary<int, int[]> VideoProcAmpValues = new Dictionary<int, int[]>();
    private Timer m_timer;

    public MFCaptureDevice(string name, string link, (VideoFormat, int, int, int)[] formats)
    {
        FriendlyName = name; SymbolicLink = link; Formats = formats;
    }

    public bool IsStarted => m_timer != null;

    /// <summary>
    /// Starts delivering blank frames of width x height in the output format at the given rate;
    /// MJPG output gives MJPEG samples. Each sample is AllocHGlobal memory the receiver owns.
    /// </summary>
    public bool Start(VideoFormat output, int width, int height, int frameRate, Action<IntPtr, int> onSample)
    {
        if (InUse) return false;
        bool mjpg = output == VideoFormat.MJPG || output == VideoFormat.MJPGC;
        int length = mjpg ? IMFTransform.WriteSample(null, width, height) : FrameLength(output, width, height);
        m_timer?.Dispose();
        m_timer = new Timer(_ =>
        {
            IntPtr data = Marshal.AllocHGlobal(length);
            new Span<byte>((void*)data, length).Clear();
            if (mjpg) IMFTransform.WriteSample((byte*)data, width, height);
            onSample(data, length);
        }, null, 0, 1000 / Math.Max(1, frameRate));
        return true;
    }

    public void Stop()
    {
        var t = m_timer; m_timer = null;
        if (t != null) { using var done = new ManualResetEvent(false); t.Dispose(done); done.WaitOne(); }
    }

    public static int FrameLength(VideoFormat format, int width, int height)
    {
        switch (format)
        {
            case VideoFormat.I420: case VideoFormat.VideoFormat_NV12: case VideoFormat.VideoFormat_YV12: return width * height * 3 / 2;
            case VideoFormat.RGB24: return width * height * 3;
            case VideoFormat.RGB32: case VideoFormat.VideoFormat_ARGB32: return width * height * 4;
            case VideoFormat.RGB48: return width * height * 6;
            default: return width * height * 2;
        }
    }
}

/// <summary>Stand-in for the DirectShow IAMCameraControl / IAMVideoProcAmp of a camera (one struct, Kind tells which).</summary>
public unsafe struct IAMCameraControl
{
    internal int _device, _kind;
    private Dictionary<int, int[]> Ranges => _kind == 0 ? MFCaptureDevice.Cameras[_device].CameraControlRanges : MFCaptureDevice.Cameras[_device].VideoProcAmpRanges;
    private Dictionary<int, int[]> Values => _kind == 0 ? MFCaptureDevice.Cameras[_device].CameraControlValues : MFCaptureDevice.Cameras[_device].VideoProcAmpValues;
    private const int E_PROP_ID_UNSUPPORTED = unchecked((int)0x80070490);

    public static IAMCameraControl* Create(MFCaptureDevice device, int kind)
    {
        var p = (IAMCameraControl*)NativeMemory.Alloc((nuint)sizeof(IAMCameraControl));
        p->_device = MFCaptureDevice.Cameras.IndexOf(device); p->_kind = kind;
        return p;
    }
    public static void Release(void* p) { if (p != null) NativeMemory.Free(p); }

    public int GetRange(int property, int* min, int* max, int* step, int* def, int* caps)
    {
        if (!Ranges.TryGetValue(property, out var r)) return E_PROP_ID_UNSUPPORTED;
        *min = r[0]; *max = r[1]; *step = r[2]; *def = r[3]; *caps = r[4];
        return 0;
    }
    public int Get(int property, int* value, int* flags)
    {
        if (!Ranges.TryGetValue(property, out var r)) return E_PROP_ID_UNSUPPORTED;
        var v = Values.TryGetValue(property, out var x) ? x : new[] { r[3], r[4] & 1 };
        *value = v[0]; *flags = v[1];
        return 0;
    }
    public int Set(int property, int value, int flags)
    {
        if (!Ranges.TryGetValue(property, out var r)) return E_PROP_ID_UNSUPPORTED;
        if (value < r[0] || value > r[1] || (flags & r[4]) == 0) return unchecked((int)0x80070057);
        Values[property] = new[] { value, flags };
        return 0;
    }
}

/// <summary>Stand-in for IAMVideoProcAmp: the same calls as IAMCameraControl over the video quality ranges.</summary>
public unsafe struct IAMVideoProcAmp
{
    internal IAMCameraControl _c;
    public static IAMVideoProcAmp* Create(MFCaptureDevice device) => (IAMVideoProcAmp*)IAMCameraControl.Create(device, 1);
    public int GetRange(int property, int* min, int* max, int* step, int* def, int* caps) { fixed (IAMCameraControl* c = &_c) return c->GetRange(property, min, max, step, def, caps); }
    public int Get(int property, int* value, int* flags) { fixed (IAMCameraControl* c = &_c) return c->Get(property, value, flags); }
    public int Set(int property, int value, int flags) { fixed (IAMCameraControl* c = &_c) return c->Set(property, value, flags); }
}

/// <summary>Stand-in for IMFMediaType: one capture mode (subtype, MF_MT_FRAME_SIZE, MF_MT_FRAME_RATE).</summary>
public unsafe struct IMFMediaType
{
    internal int _subtype, _width, _height, _fpsNum, _fpsDen;

    public static IMFMediaType* Create(VideoFormat subtype, int width, int height, int frameRate)
    {
        var p = (IMFMediaType*)NativeMemory.Alloc((nuint)sizeof(IMFMediaType));
        *p = new IMFMediaType { _subtype = (int)subtype, _width = width, _height = height, _fpsNum = frameRate, _fpsDen = 1 };
        return p;
    }
    public VideoFormat GetSubtype() => (VideoFormat)_subtype;
    public void GetFrameSize(uint* width, uint* height) { *width = (uint)_width; *height = (uint)_height; }
    public void GetFrameRate(uint* numerator, uint* denominator) { *numerator = (uint)_fpsNum; *denominator = (uint)_fpsDen; }
    /// <summary>Stands in for GetRepresentation(AM_MEDIA_TYPE_REPRESENTATION): the DirectShow form of the same mode.</summary>
    public int GetRepresentation(_AMMediaType** result)
    {
        var p = (_AMMediaType*)NativeMemory.Alloc((nuint)sizeof(_AMMediaType));
        *p = new _AMMediaType { subtype = _subtype, biWidth = _width, biHeight = _height, AvgTimePerFrame = 10000000L * _fpsDen / Math.Max(1, _fpsNum) };
        *result = p;
        return 0;
    }
    public uint Release() { fixed (IMFMediaType* p = &this) NativeMemory.Free(p); return 0; }
}

/// <summary>Stand-in for the DirectShow AM_MEDIA_TYPE with its VIDEOINFOHEADER fields flattened.</summary>
public struct _AMMediaType
{
    public int subtype, biWidth, biHeight;
    public long AvgTimePerFrame;
}
