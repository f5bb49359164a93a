using Common;
using gardaLia.Engine;

namespace gardaLia
{
    /// <summary>
    /// Opens the debug test window; offered only in debug mode.
    /// </summary>
    public class ShowTestWindowCommand : BasicCommand
    {
        public ShowTestWindowCommand() : base(Show, () => PropertyManager.IsDebugMode)
        {
        }

        private static void Show()
        {
            new DebugTestWindow { Owner = App.Current.MainWindow }.Show();
        }
    }

    /// <summary>
    /// Opens the QA settings (auto-answer, generated call history); offered only in debug mode.
    /// </summary>
    public class ShowQASettingsCommand : BasicCommand
    {
        public ShowQASettingsCommand() : base(Show, () => PropertyManager.IsDebugMode)
        {
        }

        private static void Show()
        {
            new DebugQASettings { Owner = App.Current.MainWindow }.ShowDialog();
        }
    }

    /// <summary>
    /// Asks Core for a heartbeat now.
    /// </summary>
    public class RequestHeartbeatCommand : BasicCommand
    {
        public RequestHeartbeatCommand() : base(CoreServicesModel.RequestHeartbeat, () => true)
        {
        }
    }
}
