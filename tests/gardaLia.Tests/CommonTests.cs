using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Common;
using Common.AppAudioVideo;
using Common.USBLight;
using Common.ViewModels;
using gardaLia.Devices;
using gardaLia.Engine;
using HIDIOWINCS;
using System.Linq;
using Xunit;

namespace gardaLia.Tests
{
    [Collection("Engine")]
    public class CommonTests
    {
        [Fact]
        public void RelayCommandAsksItsConditionAndConvertsXamlParameters()
        {
            var pressed = new List<int>();
            var command = new RelayCommand<int>(pressed.Add, key => key != 0);

            Assert.False(command.CanExecute("0"));
            Assert.True(command.CanExecute(5));
            command.Execute("7");
            Assert.Equal(new[] { 7 }, pressed);
        }

        [Fact]
        public void BasicCommandRaisesCanExecuteChangedOffWpf()
        {
            bool allowed = false;
            var command = new BasicCommand(() => { }, () => allowed);
            int raised = 0;
            command.CanExecuteChanged += (s, e) => raised++;

            Assert.False(command.CanExecute(null));
            allowed = true;
            command.RaiseCanExecuteChanged();
            Assert.Equal(1, raised);
            Assert.True(command.CanExecute(null));
        }

        [Fact]
        public void ViewModelCollectionRaisesOneResetPerRange()
        {
            var list = new ViewModelCollection<string>(new List<string> { "a" });
            var actions = new List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => actions.Add(e.Action);

            list.Add("b");
            list.AddRange(new[] { "c", "d" });
            list.RemoveRange(new[] { "a", "x" });

            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Reset }, actions);
            Assert.Equal(new[] { "b", "c", "d" }, list);
        }

        [Fact]
        public void UsbLightReportsNoDeviceThenDrivesAPluggedLight()
        {
            DelcomHID.Plugged = null;
            Assert.False(USBLightControl.Initialize());
            Assert.False(USBLightControl.SetMessageLED(true));

            var light = new DelcomHID.Device();
            DelcomHID.Plugged = light;
            try
            {
                Assert.True(USBLightControl.Initialize());
                Assert.Equal(38, light.Received[0].MinorCmd);
                Assert.Equal(0, light.Lit);

                Assert.True(USBLightControl.SetMessageLED(true));
                Assert.Equal((byte)LightColor.Red, light.Lit);
                Assert.True(USBLightControl.SetMessageLED(false));
                Assert.Equal(0, light.Lit);

                // Unplugged: the next send fails once, then the light re-opens when plugged back.
                DelcomHID.Plugged = null;
                Assert.False(USBLightControl.SetMessageLED(true));
                DelcomHID.Plugged = light;
                Assert.True(USBLightControl.SetMessageLED(true));
                Assert.Equal((byte)LightColor.Red, light.Lit);

                // Re-opened while it refuses every command, with the message light remembered on:
                // opening fails once instead of restoring that light over and over.
                USBLightControl.Teardown();
                light.RefusesCommands = true;
                Assert.False(USBLightControl.Initialize());
                light.RefusesCommands = false;
                Assert.True(USBLightControl.Initialize());
            }
            finally
            {
                USBLightControl.Teardown();
                DelcomHID.Plugged = null;
            }
        }
        [Fact]
        public void BestCameraCapabilityFollowsAspectAndCaptureLines()
        {
            EngineTests.StartEngine();
            Camera camera = new MFCameraCapture().Cameras.First();
            var info = new CameraInformation(camera);
            int lines = PropertyManager.MaxCaptureLines.Value;
            try
            {
                PropertyManager.MaxCaptureLines.Value = 720;
                CameraCapability wide = info.GetBestCapability(AspectRatios.SixteenByNine);
                Assert.Equal((1280, 720, 1280, 30L, AspectRatios.Wide), (wide.Width, wide.Height, wide.NativeWidth, wide.FrameRate, wide.AspectRatio));

                // 480 lines: no 16:9 mode is wide enough; 4:3 takes 640x480 (the 15 fps mode is too slow).
                PropertyManager.MaxCaptureLines.Value = 480;
                Assert.Null(info.GetBestCapability(AspectRatios.SixteenByNine));
                CameraCapability standard = info.GetBestCapability(AspectRatios.FourByThree);
                Assert.Equal((640, 480, AspectRatios.Standard), (standard.Width, standard.Height, standard.AspectRatio));
                Assert.Equal(720, info.GetBestCapability(AspectRatios.Wide, includeAllValues: true).Height);
            }
            finally
            {
                PropertyManager.MaxCaptureLines.Value = lines;
            }
        }

        [Fact]
        public void ErrorTextFallsBackWhenTheEngineHasNone()
        {
            Assert.Equal("A Core Error Occurred", Common.CoreError.GetErrorString(0xFFFFFFF0));
            Assert.Equal(gardaLia.Engine.CoreError.ErrorStringGet((uint)CoreErrorEnum.InvalidPin), Common.CoreError.GetErrorString((uint)CoreErrorEnum.InvalidPin));
        }
    }
}
