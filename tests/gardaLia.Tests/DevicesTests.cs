using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using gardaLia.Devices;
using ManagedDirectX;
using Xunit;

namespace gardaLia.Tests
{
    public class DevicesTests
    {
        private static Camera FirstCamera(out MFCameraCapture capture)
        {
            capture = new MFCameraCapture();
            return capture.Cameras.First();
        }

        /// <summary>The first frame delivered and its length while it was valid.</summary>
        private static (CameraFrameBuffer, int) FirstFrame(Camera camera)
        {
            using var got = new ManualResetEventSlim();
            CameraFrameBuffer frame = null;
            int length = 0;
            camera.ReceiveFrame = f => { if (Interlocked.CompareExchange(ref frame, f, null) == null) { length = f.GetLength(); got.Set(); } };
            camera.Start();
            try
            {
                Assert.True(got.Wait(5000), "no frame");
                return (frame, length);
            }
            finally
            {
                camera.Stop();
            }
        }

        [Fact]
        public void CameraIsListedStartedAndDeliversFramesToItsReceiver()
        {
            Camera camera = FirstCamera(out var capture);
            Assert.False(string.IsNullOrEmpty(camera.Name));
            Assert.Contains(camera.Attributes, a => a.Width == 640 && a.Height == 480 && a.FrameRate == 30 && a.VideoFormat == VideoFormat.YUY2);

            var states = new List<CameraStates>();
            camera.CameraStateChange += states.Add;
            camera.CaptureDimensions(camera.Attributes.First(a => a.VideoFormat == VideoFormat.YUY2), 320, 240);
            var (frame, length) = FirstFrame(camera);
            Assert.Equal(320, frame.EncodeWidth);
            Assert.Equal(240, frame.EncodeHeight);
            Assert.Equal(VideoFormat.RGB24, frame.OutputFormat);
            Assert.Equal(320 * 240 * 3, length);
            Assert.Equal(30, frame.Attributes.FrameRate);
            Assert.Equal(0, frame.GetLength());   // freed by the camera when it stopped
            Assert.Equal(new[] { CameraStates.Active, CameraStates.Stopped }, states);
            Assert.Equal(CameraStates.Stopped, camera.CurrentState);
        }

        [Fact]
        public void RefreshKeepsTheSameCameraObject()
        {
            Camera camera = FirstCamera(out var capture);
            capture.Refresh();
            Assert.Same(camera, capture.Cameras.First());
        }

        [Fact]
        public void MjpgModeIsDecodedToTheOutputFormat()
        {
            Camera camera = FirstCamera(out _);
            camera.OutputFormat = VideoFormat.I420;
            camera.CaptureDimensions(camera.Attributes.First(a => a.VideoFormat == VideoFormat.MJPG), 1280, 720);
            var (frame, length) = FirstFrame(camera);
            Assert.Equal(VideoFormat.I420, frame.OutputFormat);
            Assert.Equal(1280 * 720 * 3 / 2, length);
            MJPGDecoder.Shutdown();
        }

        [Fact]
        public void CameraHeldByAnotherProgramReportsError()
        {
            Camera camera = FirstCamera(out _);
            var device = MFCaptureDevice.Cameras.First(d => d.SymbolicLink == camera.DeviceID);
            var states = new List<CameraStates>();
            camera.CameraStateChange += states.Add;
            device.InUse = true;
            try
            {
                camera.Start();
            }
            finally
            {
                device.InUse = false;
            }
            Assert.Equal(CameraStates.Error, camera.CurrentState);
            Assert.Equal(new[] { CameraStates.Error }, states);
        }

        [Fact]
        public void CameraControllerListsSupportedPropertiesAndAppliesItsDefaults()
        {
            CameraController controller = FirstCamera(out _).GetCameraController();
            Assert.Contains(controller.CameraControlProperties, p => p.PropertyType == CameraControlType.Focus);
            Assert.DoesNotContain(controller.CameraControlProperties, p => p.PropertyType == CameraControlType.Pan);
            Assert.Null(controller.Find(VideoQualityType.Hue));

            Assert.Equal(0, controller.Find(CameraControlType.AutoExposurePriority).Value);
            CameraProperty focus = controller.Find(CameraControlType.Focus);
            Assert.False(focus.Auto);
            focus.Auto = true;
            Assert.True(focus.Auto);

            CameraProperty brightness = controller.Find(VideoQualityType.Brightness);
            brightness.Value = 200;
            Assert.Equal(200, brightness.Value);
            brightness.Value = brightness.Max + 1;   // out of range: the device keeps the old value
            Assert.Equal(200, brightness.Value);
            brightness.Value = brightness.Default;
        }

        [Fact]
        public void SpeakerAndMicrophoneAreListed()
        {
            var speakers = new MFSpeakerManager().Speakers;
            var microphones = new MFMicrophoneManager().Microphones;

            Speaker speaker = Assert.Single(speakers);
            Assert.False(string.IsNullOrEmpty(speaker.DeviceName));
            Assert.False(string.IsNullOrEmpty(speaker.DeviceID));
            Assert.Equal(48000, speaker.GetAudioConfiguration().SampleRate);
            Microphone microphone = Assert.Single(microphones);
            Assert.False(string.IsNullOrEmpty(microphone.DeviceName));
            Assert.NotEqual(speaker.DeviceID, microphone.DeviceID);

            speaker.Start();
            IntPtr packet = Marshal.AllocHGlobal(speaker.GetAudioConfiguration().PacketBytes);
            try { speaker.ReceiveAudioPacket(packet); }
            finally { Marshal.FreeHGlobal(packet); speaker.Stop(); }
        }

        [Fact]
        public unsafe void I420PlaybackRendersOnlyOnceItHasTexturesOfTheFrameSize()
        {
            byte[] shader = { 0, 2, 0xFF, 0xFF, 0xFF, 0xFF, 0, 0 };
            fixed (byte* s = shader)
            using (var playback = new DirectXPlaybackI420(new IntPtr(1), 640, 480, new UnmanagedMemoryStream(s, shader.Length)))
            {
                Assert.True(playback.InitializeSucceeded);
                Assert.NotEqual(IntPtr.Zero, playback.GetSurface());
                Assert.False(playback.Render());
                Assert.True(playback.RenderSizeChange(320, 240));
                IntPtr frame = Marshal.AllocHGlobal(320 * 240 * 3 / 2);
                try
                {
                    playback.WriteToTexture(new FrameInfo(frame, 320, 240));
                    Assert.True(playback.Render());
                }
                finally { Marshal.FreeHGlobal(frame); }
                Assert.False(playback.RenderSizeChange(0, 240));
            }
        }

        [Fact]
        public unsafe void SelfViewDrawsTheCameraFramesIntoItsRenderer()
        {
            Camera camera = FirstCamera(out _);   // RGB24 frames, the output the capture manager asks for
            using var renderer = new SelfViewRenderer();
            using var drawn = new ManualResetEventSlim();
            IntPtr surface = IntPtr.Zero;
            int count = 0;
            camera.ReceiveFrame = f =>
            {
                lock (renderer)
                {
                    IntPtr target = renderer.Draw(f.GetBuffer(), f.EncodeWidth, f.EncodeHeight, Engine.ColorSpace.RGB24);
                    if (target == IntPtr.Zero)
                        return;   // a frame the camera freed while an overlapping one waited
                    surface = target;
                    if (++count == 3) drawn.Set();
                }
            };
            camera.Start();
            try { Assert.True(drawn.Wait(5000), "frames not drawn"); }
            finally { camera.Stop(); }

            var drawnInto = (IDirect3DSurface9*)surface;
            Assert.Equal(camera.EncodeWidth, (int)drawnInto->Width);
            Assert.True(drawnInto->Device->FramesDrawn >= 3);
        }
    }
}
