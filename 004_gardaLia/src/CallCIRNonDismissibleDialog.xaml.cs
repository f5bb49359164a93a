using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using gardaLia.Views.Localization;

namespace gardaLia
{
    /// <summary>
    /// The required customer-care call: the only ways out are calling CIR or signing out. It
    /// refuses any other close until its presenter (or a button here) sets okToClose.
    /// </summary>
    public partial class CallCIRNonDismissibleDialog : Window
    {
        public bool okToClose = false;

        public CallCIRNonDismissibleDialog()
        {
            InitializeComponent();
            MaxHeight = SystemInformation.WorkingArea.Height + 4;
            MaxWidth = SystemInformation.VirtualScreen.Width + 4;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!okToClose)
                e.Cancel = true;
            base.OnClosing(e);
        }

        /// <summary>
        /// The call is placed before the dialog closes, so its presenter, which shows it again
        /// while the call is still required, finds a call up.
        /// </summary>
        void _buttonCallCIR_Click(object sender, RoutedEventArgs e)
        {
            new CallCIRCommand().Execute(null);
            okToClose = true;
            Close();
        }

        async void _buttonSignOut_Click(object sender, RoutedEventArgs e)
        {
            var text = new StringBuilder();
            text.AppendLine(Localize.GetString(LocalizationNames.CallNonDismissibleCancelMessageLine1));
            text.AppendLine("");
            text.AppendLine(Localize.GetString(LocalizationNames.CallNonDismissibleCancelMessageLine2));
            if (!await MessageBoxEx.ShowConfirmation(text.ToString(), Localize.GetString(LocalizationNames.CallNonDismissibleCancelConfirm)))
                return;
            new SignOutCommand().Execute(null);
        }
    }
}
