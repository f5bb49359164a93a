using System.Windows;

namespace gardaLia
{
    /// <summary>
    /// Camera properties dialog over a CameraPropertyWindowVM. Save closes it with a true result;
    /// any other close leaves the caller to restore the original values.
    /// </summary>
    public partial class CameraPropertyWindow : Window
    {
        public CameraPropertyWindow()
        {
            InitializeComponent();
        }

        public void Save()
        {
            DialogResult = true;
        }
    }
}
