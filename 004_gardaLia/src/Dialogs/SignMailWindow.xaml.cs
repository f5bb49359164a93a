/*
 * Drives the SignMail recording screen from engine events. The constructor subscribes to
 * ConferenceManager's record, hang-up, sent and send-failed events; OnClosed unsubscribes them,
 * clears CallServicesModel.RecordingSignMail and notifies NavigationPresenter. Each handler hops
 * onto the dispatcher with BeginInvoke before touching the recorder view model or controls. State
 * moves from greeting playing, to recording, to uploading, and UpdateStatus mirrors it in the
 * status text and the Send button. A sent or failed upload closes the window through ForceClose.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Common.Settings;
using gardaLia.Engine;
using gardaLia.ViewModels.SignMail;
using gardaLia.Views.Localization;
using gardaLia.Views.Windows;

namespace gardaLia.Dialogs
{
    /// <summary>
    /// Shown while a SignMail is left on a call: the greeting plays, then the message records.
    /// Send ends the call, which makes the engine upload the message; Cancel throws it away.
    /// </summary>
    public partial class SignMailWindow : BaseWindow
    {
        /// <summary>
        /// The call the message is left on; Send and a confirmed close hang it up.
        /// </summary>
        private readonly Call call;
        private readonly SignMailRecordSideBySideVM recorder = new SignMailRecordSideBySideVM();
        /// <summary>
        /// Set by ForceClose so that OnClosing lets the close through without asking.
        /// </summary>
        private bool forceClose;

        public SignMailWindow(Call call)
        {
            InitializeComponent();
            this.call = call;
            DataContext = recorder;
            // Subscribing before the state check below means a recording that starts right after
            // the check still reaches OnStartVideoRecord.
            ConferenceManager.StartVideoRecord += OnStartVideoRecord;
            ConferenceManager.SignMailHangUp += OnSignMailHangUp;
            ConferenceManager.SignMailSentSuccessfully += OnSignMailSent;
            ConferenceManager.SignMailMessageSendFailed += OnSignMailSendFailed;

            // The engine may have begun recording before this window was made.
            recorder.IsRecording = MessageViewer.StateGet() == MessageViewerStates.Recording;
            // Exactly one of the two flags is true at start: the greeting is playing unless
            // recording is already under way.
            recorder.IsPlaying = !recorder.IsRecording;
            // Cleared again in OnClosed, whichever way the window closes.
            CallServicesModel.RecordingSignMail = true;
            UpdateStatus();
        }

        public override TordelorSettings.WindowSettings GetWindowSettings()
        {
            return TordelorSettings.Settings.SignMailWindow;
        }

        /// <summary>
        /// Closes at once, with no question and without hanging up; the caller tidies the call.
        /// </summary>
        public void ForceClose()
        {
            forceClose = true;
            Close();
        }

        private void OnStartVideoRecord(VideoSettings settings)
        {
            // The event may be raised off the UI thread; BeginInvoke queues the update onto the
            // window's dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                recorder.IsPlaying = false;
                recorder.IsRecording = true;
                UpdateStatus();
            }));
        }

        private void OnSignMailHangUp()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                recorder.IsRecording = false;
                // A hang-up from the engine moves straight to uploading, the same state Send sets.
                recorder.IsUploading = true;
                UpdateStatus();
            }));
        }

        private void OnSignMailSent()
        {
            // Success and failure both close without asking, because ForceClose skips the
            // confirmation in OnClosing.
            Dispatcher.BeginInvoke(new Action(ForceClose));
        }

        private void OnSignMailSendFailed()
        {
            Dispatcher.BeginInvoke(new Action(ForceClose));
        }

        private void UpdateStatus()
        {
            // Uploading is checked first, then recording; otherwise the greeting is still playing.
            _textBlockStatus.Text = recorder.IsUploading ? "Sending..." : recorder.IsRecording ? "Recording..." : "Greeting playing...";
            // Send is enabled only while recording, so it cannot end the call during the greeting
            // or be pressed again during the upload.
            _buttonSend.IsEnabled = recorder.IsRecording;
        }

        private async void _buttonSend_Click(object sender, RoutedEventArgs e)
        {
            recorder.IsRecording = false;
            // Set before the hang-up so that a close during the upload passes OnClosing without
            // the question.
            recorder.IsUploading = true;
            UpdateStatus();
            // The window stays open after this until the sent or send-failed event closes it.
            await call.HangUp();
        }

        private void _buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A close by the user asks first and then discards the message and ends the call.
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Forced closes and closes during an upload go through; any other close is cancelled
            // first, because the question below is awaited and the close cannot wait for it.
            if (forceClose || recorder.IsUploading)
                return;
            e.Cancel = true;
            string title = Localize.GetString(LocalizationNames.ThereIsAnActiveCall);
            if (await MessageBoxEx.ShowConfirmation(Localize.GetString(LocalizationNames.HangUpWhileRecordingSignMailLogout), title))
            {
                // The viewer is closed before the hang-up; ForceClose then repeats the close that
                // was cancelled above.
                MessageViewer.Close();
                await call.HangUp();
                ForceClose();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            ConferenceManager.StartVideoRecord -= OnStartVideoRecord;
            ConferenceManager.SignMailHangUp -= OnSignMailHangUp;
            ConferenceManager.SignMailSentSuccessfully -= OnSignMailSent;
            ConferenceManager.SignMailMessageSendFailed -= OnSignMailSendFailed;
            CallServicesModel.RecordingSignMail = false;
            base.OnClosed(e);
            // Runs after base.OnClosed, once the window has finished closing.
            NavigationPresenter.OnSignMailRecordWindowClosed();
        }
    }
}
