/*
 * Shows device settings, binding the XAML controls to the view model the caller supplies.
 */
using gardaLia.ViewModels.Settings;
using System.Windows.Controls;

namespace gardaLia
{
    /// <summary>
    /// Interaction logic for DeviceSettingsPanel.xaml
    /// </summary>
    public partial class DeviceSettingsPanel : UserControl
    {
        public bool _populatedControls = false;

        public DeviceSettingsPanel(DeviceSettingsVM ViewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent, once the controls exist to bind.
            DataContext = ViewModel;
        }
    }
}
