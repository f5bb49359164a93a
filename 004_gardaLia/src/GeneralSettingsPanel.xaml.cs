/*
 * Shows general settings; the caller supplies the view model that the XAML controls bind to
 * through DataContext.
 */
using System.Windows.Controls;
using gardaLia.ViewModels.Settings;

namespace gardaLia
{
    /// <summary>
    /// Interaction logic for GeneralSettingsPanel.xaml
    /// </summary>
    public partial class GeneralSettingsPanel : UserControl
    {
        public GeneralSettingsPanel(GeneralSettingsVM viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
