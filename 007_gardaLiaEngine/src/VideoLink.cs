using System;
using StandIn;

namespace gardaLia.Engine
{
    /// <summary>The engine's video channel: frames from the camera go out through it.</summary>
    public static class VideoLink
    {
        /// <summary>Raised with the width and height the encoder wants.</summary>
        public static event Action<int, int> CaptureSizeEvent;
        public static event Action<bool> LocalVideoPrivacyEvent;
        public static event Action<bool> RemoteVideoPrivacyEvent;

        public static void TestSendCodecSet(EstiVideoCodec codec) { Host.Media.SendCodec = codec; }

        public static void TestReceiveCodecSet(EstiVideoCodec codec) { Host.Media.ReceiveCodec = codec; }

        /// <summary>True while a SignMail or greeting is being recorded.</summary>
        public static bool IsRecording() { return Host.Media.Recording; }

        public static void SendFrame(IntPtr frame, int width, int height, ColorSpace colorSpace)
        {
            Host.Media.FrameSent(frame, width, height);
        }

        public static void SendFrame(IntPtr frame, int length, int width, int height, SMVideoCodec codec)
        {
            Host.Media.FrameSent(frame, width, height);
        }

        public static void TearDown() { Host.Media.Recording = false; }

        internal static void RaiseCaptureSize(int width, int height) { CaptureSizeEvent?.Invoke(width, height); }

        internal static void RaiseLocalVideoPrivacy(bool enabled) { LocalVideoPrivacyEvent?.Invoke(enabled); }

        internal static void RaiseRemoteVideoPrivacy(bool enabled) { RemoteVideoPrivacyEvent?.Invoke(enabled); }
    }

    /// <summary>The engine's audio channel: received packets are handed on as shared pointers.</summary>
    public static class AudioLink
    {
        public delegate void ReceiveAudioPacketDelegate(IntPtr sharedPtr);

        public static void TearDown() { Host.Media.AudioPackets = 0; }
    }
}
