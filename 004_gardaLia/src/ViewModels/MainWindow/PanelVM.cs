/*
 * Backs one selectable panel entry that carries an icon, texts and the details panel shown for it.
 * A default details panel is fixed at construction and serves as the fallback whenever
 * DetailsPanel is cleared. Subclasses can react to selection by overriding OnSelectedChanged.
 */
using Common.ViewModels;

using gardaLia.Managers;
using gardaLia.Views.Windows;
using gardaLia.Views.Enumerations;

namespace gardaLia.ViewModels.MainWindow
{
    public class PanelVM : ViewModelBase
    {
        private IconTypes _icon;
        private string _displayText;
        private string _overlayText;
        private string _automationID;
        private DetailsPanelVM _detailsPanel;
        private bool _isSelected;

        /// <summary>
        /// DefaultDetailsPanel is set first, so the DetailsPanel setter's null fallback already has
        /// a value to use.
        /// </summary>
        public PanelVM(DetailsPanelVM defaultDetailsPanel)
        {
            DefaultDetailsPanel = defaultDetailsPanel;
            DetailsPanel = DefaultDetailsPanel;
        }

        public DetailsPanelVM DefaultDetailsPanel { get; private set; }

        public IconTypes Icon
        {
            get { return _icon; }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    OnPropertyChanged(nameof(Icon));
                }
            }
        }
        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                if (_displayText != value)
                {
                    _displayText = value;
                    OnPropertyChanged(nameof(DisplayText));
                }
            }
        }

        public string OverlayText
        {
            get { return _overlayText; }
            set
            {
                if (_overlayText != value)
                {
                    _overlayText = value;
                    OnPropertyChanged(nameof(OverlayText));
                }
            }
        }

        public string AutomationID
        {
            get { return _automationID; }
            set
            {
                if (_automationID != value)
                {
                    _automationID = value;
                    OnPropertyChanged(nameof(AutomationID));
                }
            }
        }

        public DetailsPanelVM DetailsPanel
        {
            get { return _detailsPanel; }
            set
            {
                // Assigning null restores the default panel rather than leaving the slot empty. If
                // that default is already shown, no change is raised.
                if (value == null)
                    value = DefaultDetailsPanel;

                if (_detailsPanel != value)
                {
                    _detailsPanel = value;
                    OnPropertyChanged(nameof(DetailsPanel));
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // The hook runs before the notification, so subclass state is already updated
                    // when listeners see IsSelected change.
                    OnSelectedChanged();
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Empty hook, called only when IsSelected actually changes value.
        /// </summary>
        internal virtual void OnSelectedChanged()
        {
        }

        /// <summary>
        /// Returns DisplayText, which is null until a text has been assigned.
        /// </summary>
        public override string ToString()
        {
            return DisplayText;
        }
    }
}
