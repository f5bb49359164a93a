using System;
using System.Runtime.InteropServices;

namespace gardaLia.Devices
{
    /// <summary>
    /// Decodes a camera's MJPG samples through one shared Media Foundation MJPEG decoder, made on
    /// first use; Shutdown releases it when capture ends.
    /// </summary>
    public static unsafe class MJPGDecoder
    {
        private static readonly object s_lock = new object();
        private static IMFTransform* s_decoder;

        /// <summary>
        /// Takes over the sample and frees it. Returns the decoded frame in the output format, or
        /// null when the sample does not decode.
        /// </summary>
        public static CameraFrameBuffer Decode(IntPtr sample, int length, VideoFormat outputFormat, CameraAttributes attributes)
        {
            try
            {
                lock (s_lock)
                {
                    IntPtr frame;
                    int frameLength, width, height;
                    if (s_decoder == null)
                        s_decoder = IMFTransform.CreateMJPGDecoder();
                    if (s_decoder->ProcessInput((byte*)sample, length) < 0
                        || s_decoder->ProcessOutput(outputFormat, &frame, &frameLength, &width, &height) < 0)
                        return null;
                    return new CameraFrameBuffer(frame, frameLength, width, height, outputFormat, attributes);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(sample);
            }
        }

        public static void Shutdown()
        {
            lock (s_lock)
            {
                if (s_decoder != null)
                    s_decoder->Release();
                s_decoder = null;
            }
        }
    }
}
