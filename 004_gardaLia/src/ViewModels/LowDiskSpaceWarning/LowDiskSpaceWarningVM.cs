/*
 * Checks free space on the drive that holds the user's application-data folder. When it is below
 * the configured minimum, it shows a modal confirm-or-cancel dialog built from a XAML data
 * template. Confirming runs Windows Disk Cleanup for that drive and waits for it; cancelling just
 * closes the dialog. Either way, the window's Closed event stores whether the warning may show
 * again and reports to telemetry how the dialog ended.
 */
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Interfaces;
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;
using gardaLia.Views.Windows;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace gardaLia.ViewModels.LowDiskSpaceWarning
{
    class LowDiskSpaceWarningVM : ViewModelBase, IConfirmCancel
    {
        private readonly char DriveLetter;
        /// <summary>
        /// Records how the dialog ended. It starts as WindowClosed, which remains if the user
        /// closes the window without choosing either button.
        /// </summary>
        private CloseMethod closeMethod;

        public enum CloseMethod
        {
            Run,
            Continue,
            WindowClosed
        }

        /// <summary>
        /// Private, so only LowDiskSpaceWarning can hook it, which it does to close the window it
        /// built.
        /// </summary>
        private event Action CloseRequested;

        #region Properties
        private IconTypes _alertIcon;
        public IconTypes AlertIcon
        {
            get { return _alertIcon; }
            set
            {
                if (_alertIcon != value)
                {
                    _alertIcon = value;
                    OnPropertyChanged("AlertIcon");
                }
            }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        private string _dontShowText;
        public string DontShowText
        {
            get { return _dontShowText; }
            set
            {
                if (_dontShowText != value)
                {
                    _dontShowText = value;
                    OnPropertyChanged("DontShowText");
                }
            }
        }

        private bool _dontShowCheck;
        public bool DontShowCheck
        {
            get { return _dontShowCheck; }
            set
            {
                if (_dontShowCheck != value)
                {
                    _dontShowCheck = value;
                    OnPropertyChanged("DontShowCheck");
                }
            }
        }
        #endregion

        public LowDiskSpaceWarningVM(char driveLetter)
        {
            DriveLetter = driveLetter;
            Message = Localize.GetString(LocalizationNames.LOW_DISK_SPACE_WARNING);
            DontShowText = Localize.GetString(LocalizationNames.DO_NOT_DISPLAY);
            DontShowCheck = false;
            AlertIcon = IconTypes.Alert;
            this.closeMethod = CloseMethod.WindowClosed;
        }

        #region IConfirmCancelWindow
        public bool CanCancel(Object param)
        {
            return true;
        }

        public void Cancel(Object param)
        {
            this.closeMethod = CloseMethod.Continue;
            CloseRequested?.Invoke();
        }

        public bool CanConfirm(Object param)
        {
            return true;
        }

        public void Confirm(Object param)
        {
            this.closeMethod = CloseMethod.Run;
            // cleanmgr with /d followed by the letter, for example /dC, starts Disk Cleanup for
            // that drive.
            Process process = new Process { StartInfo = { FileName = "cleanmgr" } };
            process.StartInfo.Arguments = "/d" + this.DriveLetter.ToString();
            process.StartInfo.CreateNoWindow = false;
            process.Start();
            // WaitForExit blocks the calling thread until Disk Cleanup exits, so the dialog closes
            // only afterwards.
            process.WaitForExit();
            CloseRequested?.Invoke();
        }
        #endregion

        #region Window Events
        private void CloseWindowHandler(object sender, EventArgs e)
        {
            // Runs after every close; ticking the box turns the warning off, and leaving it
            // unticked sets it back on.
            PropertyManager.ShowLowDiskSpaceWarning.Value = !DontShowCheck;
            TelemetryManager.Instance.LowDiskWarning(this.closeMethod.ToString(), DontShowCheck.ToString());
        }
        #endregion

        #region Static Functions
        internal static void LowDiskSpaceWarning()
        {
            bool showAlert = false;

            // Default to the Windows drive in the unlikely event we can't determine it.
            char driveLetter = 'C';
            try
            {
                // Path.GetPathRoot gives a string such as "C:\", which matches DriveInfo.Name for
                // that drive, so only that drive is examined.
                string windowsDrive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
                {
                    if (driveInfo.Name == windowsDrive && !String.IsNullOrEmpty(driveInfo.Name))
                    {
                        // The first character of a name like "C:\" is the letter later passed to
                        // Disk Cleanup.
                        driveLetter = driveInfo.Name.ToCharArray()[0];
                        // Convert to MB
                        long freeSpaceMB = (driveInfo.AvailableFreeSpace / 1048576);
                        var minDisk = PropertyManager.MinimumDiskSpaceMB.Value;
                        // Integer division by 1048576 (1024 × 1024) truncates, so 1,572,864,000
                        // free bytes give 1500 MB; the alert shows only when that is strictly
                        // below the configured minimum.
                        if (freeSpaceMB < minDisk)
                        {
                            showAlert = true;
                            break;
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Either exception ends the scan. showAlert is set only just before leaving the
                // loop, so a failure here means no dialog is shown.
                Logger.Trace("Low Disk Check - Unauthorized Access");
            }
            catch (IOException)
            {
                Logger.Trace("Low Disk Check - IO Exception");
            }

            if (showAlert)
            {
                // Build window
                var confirmCancelWindowTemplate = Application.LoadComponent(new System.Uri("/gardaLia.Views;component/DataTemplates/Dialogs/LowDiskWarningDT.xaml", System.UriKind.Relative)) as ResourceDictionary;
                var confirmCancelWindowDataTemplate = confirmCancelWindowTemplate["LowDiskSpaceWarningDT"] as DataTemplate;

                var window = new ConfirmCancelWindow
                {
                    Title = Localize.GetString(LocalizationNames.LOW_DISK_SPACE_TITLE),
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    ConfirmIcon = IconTypes.Game,
                    ConfirmText = Localize.GetString(LocalizationNames.LOW_DISK_SPACE_ACTION),
                    CancelText = Localize.GetString(LocalizationNames.LOW_DISK_SPACE_CONTINUE)
                };
                // The data template supplies the dialog body; the window itself supplies the
                // title, icon and button texts.
                window.ConfirmCancelContent.ContentTemplate = confirmCancelWindowDataTemplate;
                var vm = new LowDiskSpaceWarningVM(driveLetter);
                // Lets Confirm and Cancel close the window; closing by any route then runs
                // CloseWindowHandler through Closed.
                vm.CloseRequested += window.Close;
                window.Closed += vm.CloseWindowHandler;
                window.DataContext = new ConfirmCancelWindowVM<LowDiskSpaceWarningVM>(vm);

                WindowUtils.CenterOnMainWindow(window);
                // Blocks until the dialog is closed, so the method returns only after the user has
                // chosen a button or closed the window.
                window.ShowDialog();
            }
        }
        #endregion
    }
}
