using System.Windows.Controls;
using gardaLia.ViewModels.Settings;

namespace gardaLia
{
    /// <summary>
    /// The Personal settings page: caller ID, profile photo, contact photos, PIN and sign-out.
    /// </summary>
    public partial class UserAccountSettingsPanel : UserControl
    {
        public UserAccountSettingsPanel(UserAccountSettingsVM viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
