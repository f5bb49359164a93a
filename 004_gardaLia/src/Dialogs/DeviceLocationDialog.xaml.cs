using System.ComponentModel;
using System.Windows;
using gardaLia.Engine;

namespace gardaLia.Dialogs
{
    /// <summary>
    /// Asks where the device is while its location type is Unset. It refuses to close until a
    /// location is stored, unless its presenter sets OKToClose (sign-out, quiet close).
    /// </summary>
    public partial class DeviceLocationDialog : Window
    {
        bool focusConfirm;

        public DeviceLocationDialog()
        {
            InitializeComponent();
            MaxHeight = System.Windows.Forms.SystemInformation.WorkingArea.Height + 4;
            MaxWidth = System.Windows.Forms.SystemInformation.VirtualScreen.Width + 4;
            Loaded += (s, e) =>
            {
                if (focusConfirm)
                    _buttonConfirm.Focus();
                else
                    _listBoxLocations.Focus();
            };
        }

        public bool OKToClose { get; set; }

        /// <summary>
        /// Puts the focus on the confirm button when the dialog opens.
        /// </summary>
        public void FocusConfirm()
        {
            focusConfirm = true;
            if (IsLoaded)
                _buttonConfirm.Focus();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!OKToClose && PropertyManager.DeviceLocationType.Value == DeviceLocationType.Unset)
                e.Cancel = true;
            base.OnClosing(e);
        }
    }
}
