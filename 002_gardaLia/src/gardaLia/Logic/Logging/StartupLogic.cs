/*
 * Logs a single application-startup event once both the main window has loaded and conferencing
 * reports ready, whichever comes second. The event carries the public IP, OS version, device
 * model, active network type, and the seconds since app start and since login, all gathered on a
 * background task. ApplicationStartTime and LoginStartTime must be set beforehand, since the
 * durations are measured from them.
 */
using gardaLia.DataModels.Logging;
using gardaLia.Engine;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace gardaLia.Logic.Logging
{
    public class StartupLogic : SplunkLogger
    {
        public static readonly StartupLogic Instance = new StartupLogic();

        /// <summary>
        /// Write-only from outside; if never set, they stay at default(DateTime), and the durations
        /// become very large.
        /// </summary>
        public DateTime ApplicationStartTime { private get; set; }
        public DateTime LoginStartTime { private get; set; }
        public bool InstantLogIn { get; set; }
        public bool HasLogged { get; set; }

        private bool MainWindowLoaded { get; set; }
        private bool IsConferencingReady { get; set; }

        public StartupLogic()
        {
            ConferenceManager.ConferencingReadyStateChanged += ConferencingStateChanged;
        }

        private void ConferencingStateChanged(bool state)
        {
            // A later false report clears readiness, so only a ready state can trigger the log.
            IsConferencingReady = state;

            if (MainWindowLoaded && IsConferencingReady)
            {
                LogApplicationStartup();
            }
        }

        public void MainWindowReady()
        {
            MainWindowLoaded = true;

            if (IsConferencingReady)
            {
                LogApplicationStartup();
            }
        }

        private void LogApplicationStartup()
        {
            // Captured before the task starts, so the durations end when both conditions were met,
            // not when the task runs.
            var currentTime = DateTime.Now;

            Task.Run(() =>
            {
                var applicationStartupData = new ApplicationStartupData();
                applicationStartupData.PublicIP = ConferenceManager.PublicIpAddress;
                applicationStartupData.SystemVersion = ConferenceManager.GetOSVersion();

                var machineData = Common.Settings.TordelorSettings.Settings.MachineData;
                if (machineData == null)
                {
                    applicationStartupData.DeviceModel = "Unavailable";
                }
                else
                {
                    applicationStartupData.DeviceModel = $"{machineData.ProcessorName} - {machineData.RAM}";
                }

                // Only interfaces that are up count. An up Ethernet adapter ends the search and
                // wins, while a wireless one is recorded but the search goes on. So when no wired
                // adapter is found, the last up Wi-Fi adapter is kept.
                foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        if(networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                        {
                            applicationStartupData.NetworkType = NetworkType.Wireless;
                            applicationStartupData.NetworkInterface = networkInterface.Description;
                        }
                        else if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                        {
                            applicationStartupData.NetworkType = NetworkType.Wired;
                            applicationStartupData.NetworkInterface = networkInterface.Description;
                            break;
                        }
                    }
                }

                applicationStartupData.TimeFromAppStart = (currentTime - ApplicationStartTime).TotalSeconds;
                applicationStartupData.TimeFromLogin = (currentTime - LoginStartTime).TotalSeconds;
                applicationStartupData.InstantLogIn = InstantLogIn;

                // HasLogged keeps a second trigger, such as conferencing becoming ready again,
                // from sending another event.
                if (!HasLogged)
                {
                    HasLogged = true;
                    LogEvent(applicationStartupData, EventType.ApplicationStartup);
                }
            });
        }
    }
}
