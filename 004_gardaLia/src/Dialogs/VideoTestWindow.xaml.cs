/*
 * Test window that builds its XAML, then points its embedded web browser at a fixed video player
 * page.
 */
using gardaLia.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace gardaLia.Dialogs
{
    /// <summary>
    /// Interaction logic for VideoTestWindow.xaml
    /// </summary>
    public partial class VideoTestWindow : Window
    {
        public VideoTestWindow()
        {
            InitializeComponent();
            // InitializeComponent must run first, or MyWebBrowser is not yet created.
            MyWebBrowser.Navigate(new Uri("http://10.20.236.11/VideoPlayer", UriKind.RelativeOrAbsolute));
        }
    }
}
