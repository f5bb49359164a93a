using System;

namespace gardaLia.Engine
{
    /// <summary>
    /// One capture size the encoder offers, with the bit rate it needs; the program fills the
    /// band lists after measuring what this machine can encode.
    /// </summary>
    public class CaptureSizeBand
    {
        public const int MIN_FRAME_RATE = 15;
        public const int MAX_FRAME_RATE = 30;

        public static CaptureSizeBand[] H264_4x3Bands;
        public static CaptureSizeBand[] H264_16x9Bands;
        public static CaptureSizeBand[] H265_4x3Bands;
        public static CaptureSizeBand[] H265_16x9Bands;

        /// <summary>A band at MAX_FRAME_RATE whose bit rate is 0.05 bits per pixel and frame.</summary>
        public CaptureSizeBand(int width, int height)
            : this(width, height, width * height * MAX_FRAME_RATE / 20)
        {
        }

        public CaptureSizeBand(int width, int height, int bitRate)
        {
            Width = width;
            Height = height;
            BitRate = bitRate;
            FrameRate = MAX_FRAME_RATE;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int BitRate { get; private set; }
        public int FrameRate { get; private set; }

        /// <summary>Whether the band's bit rate plus <paramref name="overhead"/> fits in <paramref name="maxSpeed"/> (bits per second).</summary>
        public bool CanFlowUpTo(int overhead, int maxSpeed)
        {
            return BitRate + overhead <= maxSpeed;
        }

        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }

    /// <summary>The capture and audio devices chosen on this machine, kept in the property store.</summary>
    public static class LocalDevicePreferences
    {
        public static string VideoCaptureDevice
        {
            get { return PropertyManager.GetPropertyString("VideoCaptureDevice", string.Empty); }
            set { PropertyManager.SetPropertyValue("VideoCaptureDevice", value ?? string.Empty); }
        }

        public static string VideoCaptureDeviceName
        {
            get { return PropertyManager.GetPropertyString("VideoCaptureDeviceName", string.Empty); }
            set { PropertyManager.SetPropertyValue("VideoCaptureDeviceName", value ?? string.Empty); }
        }

        public static string AudioRecordingDevice
        {
            get { return PropertyManager.GetPropertyString("AudioRecordingDevice", string.Empty); }
            set { PropertyManager.SetPropertyValue("AudioRecordingDevice", value ?? string.Empty); }
        }

        public static string AudioPlayoutDevice
        {
            get { return PropertyManager.GetPropertyString("AudioPlayoutDevice", string.Empty); }
            set { PropertyManager.SetPropertyValue("AudioPlayoutDevice", value ?? string.Empty); }
        }
    }

    /// <summary>The engine's video encoder for one size, rate and codec; frames are NV12.</summary>
    public class VideoEncoder
    {
        private readonly int _width;
        private readonly int _height;
        private readonly byte[] _frame;

        public VideoEncoder(int width, int height, int bitRate, int frameRate, int intraFrameInterval, SMVideoCodec codec)
        {
            _width = width;
            _height = height;
            BitRate = bitRate;
            FrameRate = frameRate;
            Codec = codec;
            _frame = new byte[width * height * 3 / 2];
        }

        public int BitRate { get; private set; }
        public int FrameRate { get; private set; }
        public SMVideoCodec Codec { get; private set; }
        public int FramesEncoded { get; private set; }

        /// <summary>Takes one NV12 frame of the encoder's size.</summary>
        public void EncodeFrame(IntPtr nv12)
        {
            if (nv12 == IntPtr.Zero)
                throw new ArgumentNullException("nv12");
            System.Runtime.InteropServices.Marshal.Copy(nv12, _frame, 0, _frame.Length);
            FramesEncoded++;
        }
    }
}
