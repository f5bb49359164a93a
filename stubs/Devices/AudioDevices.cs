// Stand-in for the WASAPI audio endpoints (IMMDeviceEnumerator::EnumAudioEndpoints, IMMDevice,
// IPropertyStore with PKEY_Device_FriendlyName) and for the native WinAudioRenderer that plays
// packets on a render endpoint: one speaker and one microphone; the renderer keeps its started
// state and counts the bytes it is given, playing nothing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using gardaLia.Devices;

public sealed class MMEndpoint
{
    public const int eRender = 0, eCapture = 1;
    public static readonly List<MMEndpoint> Endpoints = new List<MMEndpoint>
    {
        new MMEndpoint(eRender, "Speakers", "{0.0.0.00000000}.{8b1e4d5a-0001-4c2b-9d51-000000000001}", 48000, 2, 16),
        new MMEndpoint(eCapture, "Microphone", "{0.0.1.00000000}.{8b1e4d5a-0002-4c2b-9d51-000000000002}", 48000, 1, 16)
    };

    public readonly int Flow, SampleRate, Channels, BitsPerSample;
    public readonly string FriendlyName, Id;
    public MMEndpoint(int flow, string name, string id, int sampleRate, int channels, int bits)
    {
        Flow = flow; FriendlyName = name; Id = id; SampleRate = sampleRate; Channels = channels; BitsPerSample = bits;
    }
}

/// <summary>IMMDevice: an endpoint by its place in the stand-in's list.</summary>
public unsafe struct IMMDevice
{
    internal int _index;
    internal MMEndpoint Endpoint => MMEndpoint.Endpoints[_index];

    /// <summary>EnumAudioEndpoints(flow, DEVICE_STATE_ACTIVE): the active endpoints of one flow.</summary>
    public static List<IntPtr> EnumAudioEndpoints(int flow)
    {
        var result = new List<IntPtr>();
        for (int i = 0; i < MMEndpoint.Endpoints.Count; i++)
        {
            if (MMEndpoint.Endpoints[i].Flow != flow) continue;
            var p = (IMMDevice*)NativeMemory.Alloc((nuint)sizeof(IMMDevice));
            p->_index = i;
            result.Add((IntPtr)p);
        }
        return result;
    }
    /// <summary>GetId: the endpoint ID string, allocated with CoTaskMemAlloc.</summary>
    public int GetId(char** id) { *id = (char*)Marshal.StringToCoTaskMemUni(Endpoint.Id); return 0; }
    public int OpenPropertyStore(IPropertyStore** store)
    {
        var p = (IPropertyStore*)NativeMemory.Alloc((nuint)sizeof(IPropertyStore));
        p->_index = _index; *store = p; return 0;
    }
    public uint Release() { fixed (IMMDevice* p = &this) NativeMemory.Free(p); return 0; }
}

/// <summary>IPropertyStore of an endpoint; GetFriendlyName stands for GetValue(PKEY_Device_FriendlyName).</summary>
public unsafe struct IPropertyStore
{
    internal int _index;
    public string GetFriendlyName() => MMEndpoint.Endpoints[_index].FriendlyName;
    public uint Release() { fixed (IPropertyStore* p = &this) NativeMemory.Free(p); return 0; }
}

/// <summary>The native renderer over one render endpoint, called in the static form with the object first.</summary>
public unsafe struct WinAudioRenderer
{
    internal int _index;
    internal int _started;
    internal long _bytesRendered;

    public static WinAudioRenderer* Create(IMMDevice* device)
    {
        var p = (WinAudioRenderer*)NativeMemory.AllocZeroed((nuint)sizeof(WinAudioRenderer));
        p->_index = device->_index;
        return p;
    }
    public static void Destroy(WinAudioRenderer* p) { if (p != null) NativeMemory.Free(p); }
    public static bool IsStarted(WinAudioRenderer* p) => p != null && p->_started != 0;
    public static void Start(WinAudioRenderer* p) { if (p != null) p->_started = 1; }
    public static void Stop(WinAudioRenderer* p) { if (p != null) p->_started = 0; }
    /// <summary>Queues one packet while started; returns false when stopped.</summary>
    public static bool Render(WinAudioRenderer* p, byte* data, int length)
    {
        if (!IsStarted(p) || data == null || length <= 0) return false;
        p->_bytesRendered += length;
        return true;
    }
    public static long BytesRendered(WinAudioRenderer* p) => p == null ? 0 : p->_bytesRendered;
    /// <summary>The endpoint's shared-mode mix format.</summary>
    public static AudioConfiguration GetAudioConfiguration(WinAudioRenderer* p)
    {
        var e = MMEndpoint.Endpoints[p->_index];
        return new AudioConfiguration(e.SampleRate, e.Channels, e.BitsPerSample);
    }
}
