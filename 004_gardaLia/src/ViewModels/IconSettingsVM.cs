using Common.ViewModels;
using gardaLia.Views.Enumerations;

namespace gardaLia.ViewModels
{
    /// <summary>
    /// A vector icon with the resource keys of its three brushes; shown where a contact has no photo.
    /// </summary>
    public class IconSettingsVM : ViewModelBase
    {
        /// <summary>The generic person shown for a contact without a photo.</summary>
        public static IconSettingsVM Silhouette { get; } = new IconSettingsVM(IconTypes.Account, "ThemeHighlightWindowTextBrush", "ControlBrush", "Transparent");

        private IconTypes _highContrastIconType;

        public IconSettingsVM(IconTypes iconType, string foregroundBrushKey, string midgroundBrushKey, string backgroundBrushKey)
        {
            IconType = iconType;
            _highContrastIconType = iconType;
            ForegroundBrushKey = foregroundBrushKey;
            MidgroundBrushKey = midgroundBrushKey;
            BackgroundBrushKey = backgroundBrushKey;
        }

        public IconTypes IconType { get; private set; }

        /// <summary>The icon used in high-contrast mode (the same icon unless set).</summary>
        public IconTypes HighContrastIconType
        {
            get { return _highContrastIconType; }
            set { _highContrastIconType = value; OnPropertyChanged("HighContrastIconType"); }
        }

        public string ForegroundBrushKey { get; private set; }
        public string MidgroundBrushKey { get; private set; }
        public string BackgroundBrushKey { get; private set; }
    }
}
