using System.Windows.Controls;

namespace gardaLia
{
    /// <summary>
    /// The Calls settings page; SettingsWindow sets a CallOptionsSettingsVM as its DataContext.
    /// </summary>
    public partial class CallOptionsSettingPanel : UserControl
    {
        public CallOptionsSettingPanel()
        {
            InitializeComponent();
        }
    }
}
