using gardaLia.Views.Windows;

namespace gardaLia.Dialogs.PhotoEditor
{
    /// <summary>
    /// The photo editor window; its view model (PhotoEditWindowProfileVM for the profile photo)
    /// does the work. Its size is kept under the PhotoEditWindow window settings.
    /// </summary>
    public partial class PhotoEditWindow : BaseWindow
    {
        public PhotoEditWindow()
        {
            InitializeComponent();
        }

        public override Common.Settings.TordelorSettings.WindowSettings GetWindowSettings()
        {
            return Common.Settings.TordelorSettings.Settings.PhotoEditWindow;
        }
    }
}
