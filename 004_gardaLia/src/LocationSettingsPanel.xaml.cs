using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace gardaLia
{
    /// <summary>
    /// The Location settings page; SettingsWindow keeps one instance and sets a LocationSettingsVM.
    /// </summary>
    public partial class LocationSettingsPanel : UserControl
    {
        public LocationSettingsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Puts the keyboard focus on the first address field once the page has been laid out.
        /// </summary>
        public void SetFocusAddress(Window owner)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                if (owner != null && owner.IsActive)
                    _emergencyAddress.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            }));
        }
    }
}
