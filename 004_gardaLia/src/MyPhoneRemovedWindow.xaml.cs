/*
 * Shows a notice that a phone was removed. It asks the video player to pause when it loads, and OK
 * closes it.
 */
using gardaLia.Views.UserControls;
using System.Windows;
using System.Windows.Controls;

namespace gardaLia
{
    public partial class MyPhoneRemovedWindow : Window
    {
        public MyPhoneRemovedWindow()
        {
            InitializeComponent();
            MaxHeight = System.Windows.Forms.SystemInformation.WorkingArea.Height + 4;
            MaxWidth = System.Windows.Forms.SystemInformation.VirtualScreen.Width + 4;
        }

        void _buttonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

		void Window_Loaded(object sender, RoutedEventArgs e) 
		{
			// The pause is requested when the window loads; nothing in this window resumes
			// playback on close.
			VideoPlayerUC.RequestPause();	
		}
    }
}
