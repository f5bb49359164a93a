/*
 * Help settings panel that binds its XAML to a new HelpSettingsVM and reports success whenever it
 * is asked to save.
 */
using System.Windows;
using System.Windows.Controls;

using gardaLia.DataModels;
using gardaLia.Logic;
using gardaLia.ViewModels.Settings;

namespace gardaLia
{
    /// <summary>
    /// Interaction logic for HelpSettingsPanel.xaml
    /// </summary>
    public partial class HelpSettingsPanel : UserControl
    {
        public HelpSettingsPanel()
        {
            InitializeComponent();
            this.DataContext = new HelpSettingsVM();
        }

        /// <summary>
        /// Saves nothing and always returns true, so this panel never blocks a save.
        /// </summary>
        public bool Save()
        {
            return true;
        }
    }
}
