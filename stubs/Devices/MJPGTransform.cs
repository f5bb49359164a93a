// Stand-in for the Media Foundation MJPEG decoder transform (IMFTransform, CLSID_CMJpegDecoderMFT)
// and for the MJPEG samples a camera sends. A stand-in sample is a JPEG frame with no scan data:
// SOI, an SOF0 header carrying the frame size, EOI. The transform checks the markers, reads the
// size and puts out a blank frame of that size in the asked format.
using System;
using System.Runtime.InteropServices;
using gardaLia.Devices;

public unsafe struct IMFTransform
{
    public int _refs;
    public int _width, _height;
    public byte* _pending;

    public static IMFTransform* CreateMJPGDecoder()
    {
        var p = (IMFTransform*)NativeMemory.AllocZeroed((nuint)sizeof(IMFTransform));
        p->_refs = 1;
        return p;
    }

    /// <summary>Writes a stand-in MJPEG sample of the given frame size; returns its length.</summary>
    public static int WriteSample(byte* sample, int width, int height)
    {
        byte[] s = { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 1, 1, 0x11, 0, 0xFF, 0xD9 };
        if (sample != null) Marshal.Copy(s, 0, (IntPtr)sample, s.Length);
        return s.Length;
    }

    public int ProcessInput(byte* sample, int length)
    {
        if (_pending != null) return unchecked((int)0xC00D36B5);            // MF_E_NOTACCEPTING
        if (length < 17 || sample[0] != 0xFF || sample[1] != 0xD8 || sample[2] != 0xFF || sample[3] != 0xC0 || sample[length - 2] != 0xFF || sample[length - 1] != 0xD9)
            return unchecked((int)0xC00D36B4);                               // MF_E_INVALIDMEDIATYPE
        _height = (sample[7] << 8) | sample[8];
        _width = (sample[9] << 8) | sample[10];
        _pending = sample;
        return 0;
    }

    /// <summary>Hands out the decoded frame, allocated with AllocHGlobal, in the output format.</summary>
    public int ProcessOutput(VideoFormat format, IntPtr* frame, int* length, int* width, int* height)
    {
        if (_pending == null) return unchecked((int)0xC00D6D72);            // MF_E_TRANSFORM_NEED_MORE_INPUT
        int bytes = MFCaptureDevice.FrameLength(format, _width, _height);
        IntPtr data = Marshal.AllocHGlobal(bytes);
        new Span<byte>((void*)data, bytes).Clear();
        *frame = data; *length = bytes; *width = _width; *height = _height;
        _pending = null;
        return 0;
    }

    public uint Release()
    {
        int left = --_refs;
        if (left == 0) fixed (IMFTransform* p = &this) NativeMemory.Free(p);
        return (uint)left;
    }
}
