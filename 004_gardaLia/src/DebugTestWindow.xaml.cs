/*
 * Provides a developer test window whose buttons trigger deliberate crashes, diagnostics, device
 * toggles and account, contact and call actions, plus a call quality tab that sets the encode
 * resolution. The constructor caps the window to the screen, labels the buttons and fills the
 * capture size list. Each click handler works on its own, apart from a few pieces of shared state.
 * The instance fields drive the self-repeating label toggle on the video engine button. The static
 * flags remember the USB flasher and LED states. A boolean is shared between the capture size
 * combo box's SelectionChanged and DropDownClosed handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Net;
using System.Net.NetworkInformation;
using System.Drawing.Imaging;
using Common;
using Common.Managers;
using Common.USBLight;
using gardaLia.DataModels;
using gardaLia.Devices;
using gardaLia.Dialogs;
using gardaLia.ViewModels.Windows;
using gardaLia.Engine;

namespace gardaLia
{
    /// <summary>
    /// Interaction logic for DebugTestWindow.xaml
    /// </summary>
    public partial class DebugTestWindow : Window
    {
        public DebugTestWindow()
        {
            InitializeComponent();

            // we need to make sure the window fits on different screen resolutions, no more cell phone screens
            //this will get the size of the screen minus the space allocated for the status controls
            int nDesktopWorkingAreaHeight = System.Windows.Forms.SystemInformation.WorkingArea.Height;
            //plus 4 so that we get the borders and it looks pretty
            this.MaxHeight = nDesktopWorkingAreaHeight + 4;

            // VirtualScreen spans every attached monitor, so the width cap can exceed one display;
            // the 4 extra pixels match the height cap above. For example, a 1040 pixel working
            // area gives MaxHeight 1044.
            int nScreenWidth = System.Windows.Forms.SystemInformation.VirtualScreen.Width;
            this.MaxWidth = nScreenWidth + 4;
            #region Debug Test Tab

            _button1.Content = "UI CRASH !!!";
            _button2.Content = "VPE CRASH !!!";
            _button4.Content = "Network Info";
            _button5.Content = "Select Login Account";
            _button6.Content = "Start Garbage Collection";
            _button8.Content = "Generate Invalid Dialstrings";
            _button10.Content = "toggle VideoCaptureManager";
            _button11.Content = "Stop VideoEngine";
            _button12.Content = "GUI Thread Crash";
            _button13.Content = "Begin Invoke Crash";
            _button14.Content = "Task Crash";
            _button15.Content = "Conference Call";
            _button16.Content = "Restart Application";
            _button17.Content = "Remote Flash/Nudge";
            _button18.Content = "Flasher On";
            _button19.Content = "Flasher LED On";
            _button20.Content = "Debug UI";
            _button21.Content = "CoreServicesModel.ReloadContactsFromCore();";
            _button22.Content = "Camera Information";
            _button24.Content = "Play SignMail";
            _button25.Content = "Swap Blah";
            _button26.Content = "Logout";
            _button27.Content = "Show Progress Window";
            _button28.Content = "Play Episode";
            #endregion
            #region Call Quality Tab

            // The 16:9 bands are added before the 4:3 bands, so they come first in the drop-down.
            // The selected CaptureSizeBand object itself is read back in CaptureSizeHandle.
            foreach (var size in CaptureSizeBand.H264_16x9Bands)
            {
                CaptureSizeComboBox.Items.Add(size);
            }

            foreach (var size in CaptureSizeBand.H264_4x3Bands)
            {
                CaptureSizeComboBox.Items.Add(size);
            }

            #endregion
        }



        /// <summary>
        /// Picks the toggle label from the current value of PropertyManager.IsGvcEnabled: "Disable"
        /// when it is on, "Enable" when it is off.
        /// </summary>
        private string GetGvcText()
        {
            if (!PropertyManager.IsGvcEnabled.Value)
                return "Enable GVC Feature";
            else
                return "Disable GVC Feature";
        }

        /// <summary>
        /// Number of transitions into the "Stop" state on the video engine button; it only grows
        /// while the window lives.
        /// </summary>
        private int mnHoldCount = 0;
        /// <summary>
        /// True means the video engine button label currently reads "Start"; it starts true, so the
        /// first click flips it to "Stop" and counts 1.
        /// </summary>
        private bool mzHoldCall = true;

        /// <summary>
        /// Non-null only while the repeating toggle started by _button11 is running; the next click
        /// uses this to decide between starting and stopping.
        /// </summary>
        DispatcherTimer _timer = null;


        private void _buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is down, so it is called only in
            // that case.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Static, so the LED state outlives this window and is shared by every instance of it for
        /// the life of the process.
        /// </summary>
        static bool gzLedIsOn = false;

        static bool gzFlasherIsOn = false;

        private void _button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Dividing by a variable rather than a literal zero lets this compile and then
                // throw DivideByZeroException at run time.
                int a = 0;
                Console.WriteLine("This might cause a problem: {0}", 50 / a);
            }
            catch (Exception exception)
            {
                // The wrapped exception escapes the click handler, carrying the division error as
                // its inner exception.
                throw new Exception("Test Crash", exception);
            }
        }

        private void _button2_Click(object sender, RoutedEventArgs e)
        {
            ConferenceManager.TestCrash();
        }

        private void _button4_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                // The log line uses the button's current caption, so it always matches what the
                // user clicked.
                AppUtils.DebugOutput(string.Format("Button \"{0}\" Pressed", button.Content.ToString()));
                AppUtils.DebugOutput("======================================================================================");
                string strHostName = System.Net.Dns.GetHostName();
                AppUtils.DebugOutput("Host name: " + strHostName);

                IPHostEntry ipEntry = System.Net.Dns.GetHostEntry(strHostName); ;
                int nAddresses = ipEntry.AddressList.Length;

                for (int i = 0; i < nAddresses; ++i)
                {
                    string strIpAddress = ipEntry.AddressList[i].ToString();
                    AppUtils.DebugOutput("IP address " + (i + 1) + ": " + strIpAddress);
                }

                foreach (NetworkInterface Interface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    AppUtils.DebugOutput("NetworkInterfaceType: " + Interface.NetworkInterfaceType.ToString() + "     ---------------------------------------------------------------------------------");

                    // Speed is reported in bits per second, so dividing by 1,000,000 gives whole
                    // megabits per second; 1,000,000,000 prints as 1000Mbps and any remainder is
                    // dropped.
                    AppUtils.DebugOutput("      Name: \"" + Interface.Name + "\"   " + (Interface.Speed / (1000 * 1000)).ToString() + "Mbps  -  OperationalStatus: " + Interface.OperationalStatus.ToString());
                    AppUtils.DebugOutput("      Description: \"" + Interface.Description + "\"");
                    foreach (IPAddressInformation uni in Interface.GetIPProperties().UnicastAddresses)
                    {
                        AppUtils.DebugOutput("      IP Address: " + uni.Address);
                    }
                    AppUtils.DebugOutput("      Id: " + Interface.Id);
                    AppUtils.DebugOutput("      MAC Address: " + Interface.GetPhysicalAddress().ToString());

                }
                AppUtils.DebugOutput("======================================================================================");
            }
        }

        private void _button5_Click(object sender, RoutedEventArgs e)
        {
            // Fills the dialog with three sample entries that have only a Description, so it can
            // be tried without real account data.
            SelectLoginAccountDialog dlg = new SelectLoginAccountDialog(new List<RingGroupInfo>
            {
                new RingGroupInfo
                {
                    Description = "Office PC",
                },
                new RingGroupInfo
                {
                    Description = "Kitchen PC",
                },
                new RingGroupInfo
                {
                    Description = "Laptop",
                },
            });

            dlg.Owner = this;
            // ShowDialog returns true only when the dialog accepts, and only then is
            // SelectedAccount read.
            if (dlg.ShowDialog() == true)
            {
                MessageBox.Show(string.Format("Selected to login as:  {0}", dlg.SelectedAccount.Description));
            }
        }

        private void _button6_Click(object sender, RoutedEventArgs e)
        {
            // Collects every generation, from 0 up to GC.MaxGeneration.
            GC.Collect(GC.MaxGeneration);
        }

        private void _button7_Click(object sender, RoutedEventArgs e)
        {
            VideoPhoneEngine.Instance.Contacts.DeleteAllContacts();
        }

        private async void _button8_Click(object sender, RoutedEventArgs e)
        {
            // The bogus contact is generated only if the user confirms; cancelling does nothing.
            if (await MessageBoxEx.ShowConfirmation("Are you sure you want to generate 10 buggy contacts?", "Buggy Contact Verification"))
            {
                CoreServicesModel.GenerateBogusContact();
            }
        }

        private void _button9_Click(object sender, RoutedEventArgs e)
        {
            ThemeSwitcherWindow.ShowSideBySide();
        }

        private void _button10_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Initialized, not only an uninitialized one, leads to
            // Initialize(true).
            if (VideoCaptureManager.Instance.CurrentState == VideoCaptureManager.InitializationState.Initialized)
            {
                VideoCaptureManager.Instance.Shutdown();
            }
            else
            {
                VideoCaptureManager.Instance.Initialize(true);
            }
        }

        private void _button11_Click(object sender, RoutedEventArgs e)
        {
            if (_timer == null)
            {
                // Counts each move from "Start" to "Stop". Trace from fresh state: true becomes
                // false, the count is 1 and the label reads "Stop VideoEngine 1".
                if (mzHoldCall == true)
                    ++mnHoldCount;

                mzHoldCall = !mzHoldCall;
                _button11.Content = mzHoldCall == true ? "Start VideoEngine " + mnHoldCount.ToString() : "Stop VideoEngine " + mnHoldCount.ToString();

                _timer = new DispatcherTimer();
                _timer.Interval = TimeSpan.FromMilliseconds(1200);
                // Every 1200 ms the tick logs the current label and then flips it with the same
                // counting rule. The label alternates "Start VideoEngine 1", "Stop VideoEngine 2"
                // and so on.
                _timer.Tick += new EventHandler((s, a) =>
                {
                    AppUtils.DebugOutput(string.Format("{0}", _button11.Content.ToString()));

                    if (mzHoldCall == true)
                        ++mnHoldCount;

                    mzHoldCall = !mzHoldCall;
                    _button11.Content = mzHoldCall == true ? "Start VideoEngine " + mnHoldCount.ToString() : "Stop VideoEngine " + mnHoldCount.ToString();
                });
                _timer.Start();
            }
            else
            {
                Button button = sender as Button;
                // The timer is stopped only when the sender is a Button; any other sender leaves
                // it running.
                if (button != null)
                {
                    AppUtils.DebugOutput(string.Format("Button \"{0}\" Pressed OOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOO", button.Content.ToString()));
                    _timer.Stop();
                    _timer = null;

                    // Forcing false makes the label read "Stop" whatever the last tick left. The
                    // next start then skips the increment and shows "Start" with the same count.
                    mzHoldCall = false;
                    _button11.Content = mzHoldCall == true ? "Start VideoEngine " + mnHoldCount.ToString() : "Stop VideoEngine " + mnHoldCount.ToString();
                }

                return;
            }
        }

        private void _button12_Click(object sender, RoutedEventArgs e)
        {
            #region GUI Thread Crash
            throw new Exception("GUI Thread Crash Test");
            #endregion
        }

        private void _button13_Click(object sender, RoutedEventArgs e)
        {
            // The task only queues the delegate with BeginInvoke and returns at once, so Wait does
            // not deadlock the UI thread. The exception is thrown later on the UI thread, once the
            // dispatcher runs the queued delegate after this handler returns.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    throw new Exception("Begin Invoke Crash Test");
                }));
            }).Wait();
        }

        private void _button14_Click(object sender, RoutedEventArgs e)
        {
            // Wait rethrows the task's exception on the UI thread inside an AggregateException.
            System.Threading.Tasks.Task.Factory.StartNew(()=>
            {
                throw new Exception("Task Crash Test");
            }).Wait();
        }


        private void _button15_Click(object sender, RoutedEventArgs e)
        {
        }

        private void _button16_Click(object sender, RoutedEventArgs e)
        {
            // The pattern match restarts only when a Button raised the event; the button variable
            // itself is not used.
            if (sender is Button button)
            {
                NavigationPresenter.Restart();
            }
        }


        private void _button17_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                AppUtils.DebugOutput(string.Format("Button \"{0}\" Pressed", button.Content.ToString()));
                CallServicesModel.RemoteCameraNudge();
            }
        }

        private void _button18_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                AppUtils.DebugOutput(string.Format("Button \"{0}\" Pressed", button.Content.ToString()));
                // Each click inverts both the flasher and the caption. The caption always names
                // the action the next click will perform.
                if (true == gzFlasherIsOn)
                {
                    button.Content = "Flasher On";
                    USBLightControl.SetFlasher(false);
                    gzFlasherIsOn = false;
                }
                else
                {
                    button.Content = "Flasher Off";
                    USBLightControl.SetFlasher(true);
                    gzFlasherIsOn = true;
                }
            }
        }
        private void _button19_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                AppUtils.DebugOutput(string.Format("Button \"{0}\" Pressed", button.Content.ToString()));
                // Works like the flasher toggle above, but drives the missed call LED and uses its
                // own static flag.
                if (true == gzLedIsOn)
                {
                    button.Content = "Flasher LED On";
                    USBLightControl.SetMissedCallLED(false);
                    gzLedIsOn = false;
                }
                else
                {
                    button.Content = "Flasher LED Off";
                    USBLightControl.SetMissedCallLED(true);
                    gzLedIsOn = true;
                }
            }
        }
        private void _button20_Click(object sender, RoutedEventArgs e)
        {
            DebugUI debugUi = new DebugUI();
            // The owner is the application's main window, not this debug window. Show is
            // non-modal, so both windows stay usable.
            debugUi.Owner = App.Current.MainWindow;
            debugUi.Show();
        }

        private void _button21_Click(object sender, RoutedEventArgs e)
        {
            CoreServicesModel.ReloadContactsFromCore();
        }

        private void _button22_Click(object sender, RoutedEventArgs e)
        {
            Dialogs.DebugCameraInformation cameraInformation = new Dialogs.DebugCameraInformation();
            // Opened modally with no owner set, so this handler blocks until that dialog closes.
            cameraInformation.ShowDialog();
        }

        private void _button24_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                AppUtils.DebugOutput(string.Format("Button \"{0}\" Pressed", button.Content.ToString()));
            }
        }

        private void _button25_Click(object sender, RoutedEventArgs e)
        {
            VideoPhoneEngine.Instance.Favorites.FavoriteListSet();
        }

        private void _button26_Click(object sender, RoutedEventArgs e)
        {
            var logout = new SignOutCommand();
            // Execute is given a null parameter.
            logout.Execute(null);
        }

        private void _button27_Click(object sender, RoutedEventArgs e)
        {
            // Shows a modeless progress window fixed at 50 of 100; this handler does not update it
            // further.
            ProgressWindowVM progressWindowVM = new ProgressWindowVM("Removing Contacts...", 100) { CurrentProgress = 50 };
            ProgressWindow progressWindow = new ProgressWindow(progressWindowVM);
            progressWindow.CenterOnMainWindow();
            progressWindow.Show();

            return;
        }

        private void _button28_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                AppUtils.DebugOutput(string.Format("Button \"{0}\" Pressed", button.Content.ToString()));

                // Only the first channel is used, and from it the first program's first message.
                List<Channel> Channels = MessageServicesModel.GetChannelList();
                // play the first episode
                if(Channels.Count > 0)
                { 
                    MessageServicesModel.RetrieveMessageURL(Channels[0].Programs[0].Messages[0]);
                }
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }

        private void SetMicVolumeButton_Click(object sender, RoutedEventArgs e)
        {
            int number;
            if (Int32.TryParse(MicVolumeTextBox.Text, out number))
            {
                // Accepts 0 through 256 inclusive; for example 300 shows the range message and
                // returns, while 128 passes.
                if (number < 0 || number > 256)
                {
                    MessageBox.Show("Valid Values Are 0 - 256 (256 = Set Mic Volume Off)");
                    return;
                }
            }
            else
            {
                // Reached when the text is not a whole number, such as "abc" or an empty box.
                MessageBox.Show("Valid Values Are 0 - 255 (256 = Set Mic Volume Off)");
            }
        }

        private void TurboCallButton_Click(object sender, RoutedEventArgs e)
        {
            if (Validator.ValidatePhone(TurboCallPhoneNumber.Text))
            {
                // Convert.ToInt32 on a null SelectedValue gives 0, so with nothing selected the
                // loop places no calls.
                var callCount = Convert.ToInt32(TurboCallCount_ComboBox.SelectedValue);
                for (int i = 0; i < callCount; i++)
                {
                    // The calls are started back to back on the UI thread with the same number,
                    // dial source and empty third argument, and none is awaited.
                    CallServicesModel.StartCall(TurboCallPhoneNumber.Text, DialSource.DualSignIn, "");
                }
            }
            else
            {
                MessageBox.Show("Invalid phone number");
            }
        }

        private void CaptureSizeComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // The flag is false when the change came from the open drop-down list, so
            // DropDownClosed will not apply the same selection a second time. Keyboard changes
            // with the list closed leave it true.
            captureSizeHandle = !comboBox.IsDropDownOpen;
            CaptureSizeHandle();
        }

        private void CaptureSizeComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // A selection made in the open list has already been applied, so it is skipped here.
            // Opening and closing the list without a selection leaves the flag true and re-applies
            // the current size.
            if (captureSizeHandle)
                CaptureSizeHandle();

            // The flag is reset after every close, so the next close applies the size again unless
            // a new selection clears it first.
            captureSizeHandle = true;
        }

        private void CaptureSizeHandle()
        {
            // The as cast gives null when nothing is selected or the item is not a
            // CaptureSizeBand, and then no resolution is set.
            var sizeBand = CaptureSizeComboBox.SelectedItem as CaptureSizeBand;
            if (sizeBand != null)
                VideoCaptureManager.Instance.SetEncodeResolution(sizeBand.Width, sizeBand.Height);
        }

        /// <summary>
        /// Shared between SelectionChanged and DropDownClosed; it starts true so the first close
        /// with no prior selection still applies the size.
        /// </summary>
        private bool captureSizeHandle = true;

        private async void CoreRequestTestClick(object sender, RoutedEventArgs e)
        {
            CoreRequest request = new CoreRequest();

            // Both checks use the same CoreRequest. The second query starts only after the awaited
            // message for the first one completes.
            var result3 = await request.IsCoreOnline();

            await MessageBoxEx.Show("Online? " + result3);

            result3 = await request.IsCoreOnline();
            await MessageBoxEx.Show("Online? " + result3);
        }

        private void IconDesigner_Click(object sender, RoutedEventArgs e)
        {
            // Each click creates and shows a new, separate window.
            new IconDesignerWindow().Show();
        }
    }
}
