using gardaLia.Engine;

namespace gardaLia
{
    /// <summary>Asks Core for fresh account data (the main window's heartbeat).</summary>
    public class RequestHeartbeatCommand : BaseCommand
    {
        public override bool CanExecute(object parameter) => CoreServicesModel.LoggedIn;

        public override void Execute(object parameter) => CoreServicesModel.RequestHeartbeat();
    }

    /// <summary>Opens the debug test window (debug mode only).</summary>
    public class ShowTestWindowCommand : BaseCommand
    {
        public override bool CanExecute(object parameter) => PropertyManager.IsDebugMode;

        public override void Execute(object parameter)
        {
            var window = new DebugTestWindow();
            WindowUtils.CenterOnMainWindow(window);
            window.Show();
        }
    }

    /// <summary>Opens the QA settings window (debug mode only).</summary>
    public class ShowQASettingsCommand : BaseCommand
    {
        public override bool CanExecute(object parameter) => PropertyManager.IsDebugMode;

        public override void Execute(object parameter)
        {
            var window = new DebugQASettings();
            WindowUtils.CenterOnMainWindow(window);
            window.Show();
        }
    }
}
