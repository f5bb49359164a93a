using Common.ViewModels;
using gardaLia.ViewModels.CallWindow;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// A View Model for the different modes the Video Call Window can be in
    /// </summary>
    public class ViewModeVM : ViewModelBase
    {
        /// <summary>
        /// The name of the view
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The key to be used on each perspective
        /// </summary>
        public VideoCallWindowVM.ViewModes Key { get; set; }

        /// <summary>
        /// Create a new instance of a ViewModeVM
        /// </summary>
        /// <param name="name">The name to send to localize</param>
        /// <param name="key">The key to assign</param>
        public ViewModeVM(LocalizationNames name, VideoCallWindowVM.ViewModes key)
        {
            // Localized once at construction, so a later language change does not update Name.
            Name = Localize.GetString(name);
            Key = key;
        }

        /// <summary>
        /// Return a nice string so if the UI forgets to specify a path this will show
        /// </summary>
        /// <returns>A string representation of this item</returns>
        public override string ToString()
        {
            // Shown when a binding displays this item without a display path.
            return Name;
        }
    }
}
