/*
 * Shows a dialog that offers to call CIR now or later. Unless the call button was used, closing
 * the dialog by any route (the later button or the window's own close) starts the presenter's wait
 * task, which ends LaterTimeoutMinutes from the moment of closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using gardaLia.Presenters.Dialogs;
using System.Windows.Forms;

namespace gardaLia
{
    /// <summary>
    /// Interaction logic for CallCIRDismissibleDialog.xaml
    /// </summary>
    public partial class CallCIRDismissibleDialog : Window
    {
        /// <summary>
        /// Set only by the call button, before Close runs, so that OnClosed can tell that path from
        /// every other way of closing.
        /// </summary>
        private Boolean buttonCallCIRClicked = false;

        public CallCIRDismissibleDialog()
        {
            InitializeComponent();

            // Height is capped at the working area plus 4 pixels, and width at the virtual screen
            // (all monitors together) plus 4 pixels.
            this.MaxHeight = SystemInformation.WorkingArea.Height + 4;
            this.MaxWidth = SystemInformation.VirtualScreen.Width + 4;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Example: with LaterTimeoutMinutes at 30, closing at 10:00 without calling gives a
            // wait end of 10:30.
            if (!buttonCallCIRClicked)
            {
                DateTime waitEndDate = DateTime.Now + TimeSpan.FromMinutes(CoreServicesModel.DialogPresenterSettings.LaterTimeoutMinutes);
                CallCirDismissablePresenter.Instance.StartWaitTask(waitEndDate);
            }
        }

        private void _buttonCallCIR_Click(Object sender, RoutedEventArgs e)
        {
            buttonCallCIRClicked = true;
            CallCIRCommand command = new CallCIRCommand();
            command.Execute(null);
            Close();
        }

        private void _buttonCallLater_Click(Object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
