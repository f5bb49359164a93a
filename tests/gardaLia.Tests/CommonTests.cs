using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Common;
using Common.USBLight;
using Common.ViewModels;
using HIDIOWINCS;
using Xunit;

namespace gardaLia.Tests
{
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
            }
            finally
            {
                USBLightControl.Teardown();
                DelcomHID.Plugged = null;
            }
        }
    }
}
