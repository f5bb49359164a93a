using System.Windows;
using System.Windows.Controls;

namespace gardaLia
{
    /// <summary>
    /// The main window's debug navigation, shown by a double-click on its top strip in debug mode.
    /// </summary>
    public partial class NavigationPanel : UserControl
    {
        public NavigationPanel()
        {
            InitializeComponent();
        }

        private void _buttonHide_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
