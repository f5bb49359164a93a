using System.Linq;
using System.Threading;
using gardaLia.Devices;
using Xunit;

namespace gardaLia.Tests
{
    public class DevicesTests
    {
        [Fact]
        public void CameraIsListedStartedAndDeliversFramesToItsReceiver()
        {
            var capture = new MFCameraCapture();
            Camera camera = capture.Cameras.Single();
            Assert.Contains(camera.Attributes, a => a.Width == 640 && a.Height == 480 && a.VideoFormat == VideoFormat.YUY2);

            var states = new System.Collections.Generic.List<CameraStates>();
            camera.CameraStateChange += states.Add;
            camera.CaptureDimensions(camera.Attributes[0], 320, 240);
            using var got = new ManualResetEventSlim();
            CameraFrameBuffer frame = null;
            camera.ReceiveFrame = f => { if (frame == null) { frame = f; got.Set(); } else f.Dispose(); };
            camera.Start();
            try
            {
                Assert.Equal(CameraStates.Active, camera.CurrentState);
                Assert.True(got.Wait(5000));
                Assert.Equal(320, frame.EncodeWidth);
                Assert.Equal(VideoFormat.RGB24, frame.OutputFormat);
                Assert.Equal(320 * 240 * 3, frame.GetLength());
            }
            finally
            {
                camera.Stop();
                frame?.Dispose();
            }
            Assert.Equal(new[] { CameraStates.Active, CameraStates.Stopped }, states);
        }
    }
}
