using gardaLia.Views.Localization;
using System;
using System.Text;
using System.Windows;
using System.Windows.Forms;

namespace gardaLia
{
    public partial class UpdateDialog : Window
    {
        private bool buttonUpdateClicked = false;
        private bool closeWithoutAction = false;

        public event Action UpdateRequested;
        public event Action UpdateRefused;

        public UpdateDialog(string message, string caption)
        {
            this.InitializeComponent();

            // The height limit comes from the primary working area and the width limit from the
            // whole virtual screen, each plus 4.
            this.MaxHeight = SystemInformation.WorkingArea.Height + 4;
            this.MaxWidth = SystemInformation.VirtualScreen.Width + 4;

            //Set text and caption.
            this._textBlockText.Text += message;
            this.Title = caption;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Brings the dialog to the foreground once it is loaded.
            Activate();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            //If the window was closed with the intent of not making further dialogs etc. pop up, do nothing.
            if (closeWithoutAction)
            {
                return;
            }

            // Every close except CloseQuietly raises an event, including the title-bar close. The
            // Update button raises UpdateRequested and anything else raises UpdateRefused.
            if (buttonUpdateClicked)
            {
                if (UpdateRequested != null)
                {
                    UpdateRequested.Invoke();
                }
            }
            else
            {
                if (UpdateRefused != null)
                {
                    UpdateRefused.Invoke();
                }
            }
        }

        private void _buttonUpdate_Click(object sender, RoutedEventArgs e)
        {
            //Since the update is requested in OnClosed(), use a flag when button update was pressed.
            buttonUpdateClicked = true;
            this.Close();
        }

        private async void _buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            string message1 = Localize.GetString(LocalizationNames.UpdateWarn1);
            string message2 = Localize.GetString(LocalizationNames.UpdateWarn2);
            string caption = Localize.GetString(LocalizationNames.Warning);
            var text = new StringBuilder();
            text.AppendLine(message1);
            text.AppendLine("");
            text.AppendLine(message2);
            // If the user declines, the dialog stays open. If the user confirms, the close raises
            // UpdateRefused.
            var result = await MessageBoxEx.ShowConfirmation(text.ToString(), caption);
            if (!result)
                return;
            Close();
        }

        // Used to only close the dialog without calling UpdateRefused() in order to prevent multiple update dialogs.
        public void CloseQuietly()
        {
            closeWithoutAction = true;
            this.Close();
        }
    }
}
