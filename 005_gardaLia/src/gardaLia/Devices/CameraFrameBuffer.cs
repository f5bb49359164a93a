/*
 * Wraps one frame's unmanaged memory together with its encode size, output format and capture
 * mode. Camera and MJPGDecoder create it from buffers they receive. Dispose frees the memory with
 * Marshal.FreeHGlobal, so the pointer must come from AllocHGlobal.
 */
using System;
using System.Runtime.InteropServices;

namespace gardaLia.Devices
{
    /// <summary>
    /// One frame from a camera in unmanaged memory, owned by the buffer; Dispose frees it and may
    /// be called more than once.
    /// </summary>
    public class CameraFrameBuffer : IDisposable
    {
        private IntPtr m_buffer;
        private readonly int m_length;

        public CameraFrameBuffer(IntPtr buffer, int length, int encodeWidth, int encodeHeight, VideoFormat outputFormat, CameraAttributes attributes)
        {
            m_buffer = buffer;
            m_length = length;
            EncodeWidth = encodeWidth;
            EncodeHeight = encodeHeight;
            OutputFormat = outputFormat;
            Attributes = attributes;
        }

        public int EncodeWidth { get; private set; }
        public int EncodeHeight { get; private set; }
        public VideoFormat OutputFormat { get; private set; }
        public CameraAttributes Attributes { get; private set; }

        public IntPtr GetBuffer()
        {
            return m_buffer;
        }

        public int GetLength()
        {
            // After Dispose the pointer is zero, so this returns 0 even though m_length keeps its
            // value.
            return m_buffer == IntPtr.Zero ? 0 : m_length;
        }

        public void Dispose()
        {
            // Exchange swaps in zero atomically. If two threads dispose at once, only the one that
            // got the non-zero pointer frees it, and later calls do nothing.
            IntPtr buffer = System.Threading.Interlocked.Exchange(ref m_buffer, IntPtr.Zero);
            if (buffer != IntPtr.Zero)
                Marshal.FreeHGlobal(buffer);
        }
    }
}
