using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using gardaLia.Engine;

namespace gardaLia
{
    /// <summary>
    /// The program's version and the update Core has downloaded for it; announces a download newer
    /// than the running version and starts its installer.
    /// </summary>
    public static class UpdateModel
    {
        public static event Action AnnounceDownloadCompleted;

        public static Version CurrentVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version ?? new Version(1, 0, 0, 0);

        public static Version DownloadedVersion { get; private set; }

        public static string DownloadPath { get; private set; }

        public static bool UpdateIsAvailable => DownloadedVersion != null && DownloadedVersion > CurrentVersion && File.Exists(DownloadPath);

        public static void Initialize()
        {
            CoreService.ReceivedApplicationUpdateInfo -= OnApplicationUpdateInfo;
            CoreService.ReceivedApplicationUpdateInfo += OnApplicationUpdateInfo;
        }

        private static void OnApplicationUpdateInfo(ApplicationUpdate update)
        {
            if (update?.Version == null || update.Version <= CurrentVersion || string.IsNullOrEmpty(update.DownloadPath))
                return;
            DownloadedVersion = update.Version;
            DownloadPath = update.DownloadPath;
            AnnounceDownloadCompleted?.Invoke();
        }

        /// <summary>Starts the downloaded installer; the program is left for the installer to close.</summary>
        public static void Run_selrazoInstallSetup()
        {
            if (!UpdateIsAvailable)
                return;
            try
            {
                Process.Start(new ProcessStartInfo(DownloadPath) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Logger.TraceError("Update installer did not start: " + ex.Message);
            }
        }
    }
}
