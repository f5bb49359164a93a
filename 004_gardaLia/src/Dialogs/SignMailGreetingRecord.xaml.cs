using Common.Settings;
using gardaLia.Views.Windows;

namespace gardaLia.Dialogs
{
    public partial class SignMailGreetingRecord : BaseWindow
    {
        public SignMailGreetingRecord()
        {
            InitializeComponent();
        }

        public override TordelorSettings.WindowSettings GetWindowSettings()
        {
            return TordelorSettings.Settings.SignMailGreetingRecordWindow;
        }

        /// <summary>
        /// Closes without asking; the greeting choice stays as it was.
        /// </summary>
        public void ForceClose()
        {
            Close();
        }
    }
}
