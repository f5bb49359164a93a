using System;
using System.ComponentModel;
using Common.Settings;
using gardaLia.ViewModels.SignMail;
using gardaLia.Views.Localization;
using gardaLia.Views.Windows;

namespace gardaLia.Dialogs
{
    public partial class SignMailGreetingRecord : BaseWindow
    {
        private bool forceClose;

        public SignMailGreetingRecord()
        {
            InitializeComponent();
        }

        public override TordelorSettings.WindowSettings GetWindowSettings()
        {
            return TordelorSettings.Settings.SignMailGreetingRecordWindow;
        }

        /// <summary>
        /// Closes without asking; the greeting choice stays as it was and a recording not saved is
        /// dropped.
        /// </summary>
        public void ForceClose()
        {
            forceClose = true;
            Close();
        }

        /// <summary>
        /// A close without saving asks before it drops a recording under way or a take not saved.
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            SignMailGreetingRecordVM recorder = DataContext as SignMailGreetingRecordVM;
            if (forceClose || recorder == null || recorder.DialogResult || !recorder.HasUnsavedRecording)
                return;
            e.Cancel = true;
            if (await MessageBoxEx.ShowConfirmation(Localize.GetString(LocalizationNames.MainWindowClosingStopRecordingMessage),
                                                     Localize.GetString(LocalizationNames.MainWindowClosingStopRecordingTitle)))
                ForceClose();
        }

        protected override void OnClosed(EventArgs e)
        {
            (DataContext as SignMailGreetingRecordVM)?.Dispose();
            base.OnClosed(e);
        }
    }
}
