/*
 * Shows the Network settings page, with the view model it is given as its data context so the XAML
 * bindings read it.
 */
using System.Windows.Controls;
using gardaLia.ViewModels.Settings;

namespace gardaLia
{
    /// <summary>
    /// The Network settings page.
    /// </summary>
    public partial class NetworkSettingsPanel : UserControl
    {
        public NetworkSettingsPanel(NetworkSettingsVM viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
