using System.Windows;
using System.Windows.Controls;
using gardaLia.Engine;
using gardaLia.ViewModels.Settings;

namespace gardaLia
{
    /// <summary>
    /// Debug window beside the main window that switches the stored theme at once.
    /// </summary>
    public partial class ThemeSwitcherWindow : Window
    {
        static ThemeSwitcherWindow _instance;

        public ThemeSwitcherWindow()
        {
            InitializeComponent();
            _listBoxThemes.ItemsSource = GeneralSettingsVM.ThemeNames;
            _listBoxThemes.SelectedItem = PropertyManager.Theme.Value;
            Closed += (s, e) => _instance = null;
        }

        /// <summary>
        /// Shows the one switcher window to the right of the main window.
        /// </summary>
        public static void ShowSideBySide()
        {
            if (_instance == null)
                _instance = new ThemeSwitcherWindow();
            Window main = MainWindowPresenter.MainWindow;
            if (main != null)
            {
                _instance.WindowStartupLocation = WindowStartupLocation.Manual;
                _instance.Left = main.Left + main.ActualWidth;
                _instance.Top = main.Top;
            }
            _instance.Show();
            _instance.Activate();
        }

        void _listBoxThemes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_listBoxThemes.SelectedItem is string theme && PropertyManager.Theme.Value != theme)
                PropertyManager.Theme.Value = theme;
        }
    }
}
