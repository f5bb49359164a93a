using gardaLia.Views.UserControls;
using System.Windows;
using System.Windows.Forms;

namespace gardaLia
{
    /// <summary>
    /// Interaction logic for MyPhoneGroupCreatedWindow.xaml
    /// </summary>
    public partial class MyPhoneGroupCreatedWindow : Window
    {
        public MyPhoneGroupCreatedWindow()
        {
            InitializeComponent();
            // Set Max height for dialog to working area of main screen
            MaxHeight = SystemInformation.WorkingArea.Height + 4;
            // Width is capped by the virtual screen spanning all monitors, while height uses only
            // the working area, so the taskbar is excluded.
            MaxWidth = SystemInformation.VirtualScreen.Width + 4;
        }

        private void _buttonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Any playing video is paused as soon as this dialog appears.
            VideoPlayerUC.RequestPause();
        }
    }
}
