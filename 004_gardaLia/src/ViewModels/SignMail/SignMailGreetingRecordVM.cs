using System;
using System.Windows;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;

namespace gardaLia.ViewModels.SignMail
{
    /// <summary>
    /// Records the personal video greeting through the engine's message viewer (record, stop, play
    /// the take back, record again; Save uploads it, closing without saving drops it), chooses the
    /// kind of personal greeting: the recorded video alone, the video with text, or text only, and
    /// edits the text. The caller reads the choice once the window has closed.
    /// </summary>
    public class SignMailGreetingRecordVM : ViewModelBase
    {
        public enum PersonalGreetingType
        {
            VideoOnly,
            VideoAndText,
            TextOnly
        }

        private readonly SignMailGreetingInfoItem personalGreetingInfo;
        private SignMailGreetingInfoItem recordedGreeting;
        private PersonalGreetingType personalGreetingTypeSelection;
        private Window localWindow;
        private Action closeWindow;

        public SignMailGreetingRecordVM(SignMailGreetingInfoItem defaultGreetingInfo, SignMailGreetingInfoItem personalGreetingInfo, SignMailPreferences greetingPreferences)
        {
            this.personalGreetingInfo = personalGreetingInfo;
            StoredText = greetingPreferences?.GreetingText;
            Recorder = new SignMailRecordSideBySideVM(StoredText);
            switch (greetingPreferences?.PersonalGreetingType)
            {
                case SignMailGreetingType.RecordedVideoAndRoamingText:
                    PersonalGreetingTypeSelection = PersonalGreetingType.VideoAndText;
                    break;
                case SignMailGreetingType.RecordedText:
                    PersonalGreetingTypeSelection = PersonalGreetingType.TextOnly;
                    break;
                default:
                    PersonalGreetingTypeSelection = PersonalGreetingType.VideoOnly;
                    break;
            }

            SaveCommand = new BasicCommand(Save, CanSave);
            CancelCommand = new BasicCommand(Cancel);
            PlayCommand = new BasicCommand(Play, HasPersonalVideo);
            RecordCommand = new BasicCommand(MessageViewer.GreetingRecord, () => !Recorder.IsRecording && !Recorder.IsUploading);
            StopCommand = new BasicCommand(MessageViewer.RecordStop, () => Recorder.IsRecording);
            CoreService.MessageFilePlayStateNotify += OnViewerStateChanged;
        }

        /// <summary>
        /// The window is closed on its own thread, as the engine's answers come on another.
        /// </summary>
        public Window LocalWindow
        {
            get { return localWindow; }
            set
            {
                localWindow = value;
                closeWindow = () => value.Dispatcher.BeginInvoke(new Action(value.Close));
            }
        }

        public bool DialogResult { get; private set; }

        /// <summary>
        /// The greeting text as it was saved before this window opened.
        /// </summary>
        public string StoredText { get; private set; }

        public SignMailRecordSideBySideVM Recorder { get; private set; }

        public PersonalGreetingType PersonalGreetingTypeSelection
        {
            get { return personalGreetingTypeSelection; }
            set
            {
                personalGreetingTypeSelection = value;
                Recorder.IsTextOnly = value == PersonalGreetingType.TextOnly;
                Recorder.IsTextEntryVisible = value != PersonalGreetingType.VideoOnly;
                OnPropertyChanged("PersonalGreetingTypeSelection");
                SaveCommand?.RaiseCanExecuteChanged();
            }
        }

        public BasicCommand SaveCommand { get; private set; }

        public BasicCommand CancelCommand { get; private set; }

        public BasicCommand PlayCommand { get; private set; }

        public BasicCommand RecordCommand { get; private set; }

        public BasicCommand StopCommand { get; private set; }

        /// <summary>
        /// A recording under way, or a take not yet saved: closing without saving drops it.
        /// </summary>
        public bool HasUnsavedRecording
        {
            get { return Recorder.IsRecording || recordedGreeting != null; }
        }

        /// <summary>
        /// Video kinds need a recorded personal video; kinds with text need some text.
        /// </summary>
        internal bool CanSave()
        {
            if (Recorder.IsRecording || Recorder.IsUploading)
                return false;
            if (PersonalGreetingTypeSelection != PersonalGreetingType.TextOnly && !HasPersonalVideo())
                return false;
            return PersonalGreetingTypeSelection == PersonalGreetingType.VideoOnly || !string.IsNullOrWhiteSpace(Recorder.GreetingText);
        }

        private bool HasPersonalVideo()
        {
            return personalGreetingInfo != null || recordedGreeting != null;
        }

        /// <summary>
        /// A new take is uploaded first; the window closes once the engine reports it complete.
        /// </summary>
        private void Save()
        {
            if (recordedGreeting != null && PersonalGreetingTypeSelection != PersonalGreetingType.TextOnly)
            {
                MessageViewer.GreetingUpload();
                return;
            }
            DialogResult = true;
            closeWindow?.Invoke();
        }

        private void Cancel()
        {
            DialogResult = false;
            closeWindow?.Invoke();
        }

        /// <summary>
        /// Plays the new take, or else the personal greeting saved before.
        /// </summary>
        private void Play()
        {
            SignMailGreetingInfoItem greeting = recordedGreeting ?? personalGreetingInfo;
            NavigationPresenter.ShowSignMailGreetingPreviewVideo(greeting.Url1, greeting.Url2,
                PersonalGreetingTypeSelection == PersonalGreetingType.VideoOnly ? string.Empty : Recorder.GreetingText);
        }

        /// <summary>
        /// The engine's message viewer reports the recording: under way, finished (the take can be
        /// played and saved), uploading and uploaded (it is the personal greeting now).
        /// </summary>
        private void OnViewerStateChanged(MessageViewerStates state)
        {
            switch (state)
            {
                case MessageViewerStates.Recording:
                    recordedGreeting = null;
                    Recorder.IsRecording = true;
                    break;
                case MessageViewerStates.RecordFinished:
                    recordedGreeting = MessageViewer.RecordedGreetingGet();
                    Recorder.IsRecording = false;
                    break;
                case MessageViewerStates.Uploading:
                    Recorder.IsUploading = true;
                    break;
                case MessageViewerStates.UploadComplete:
                    recordedGreeting = null;
                    Recorder.IsUploading = false;
                    DialogResult = true;
                    // The settings page learns the new personal greeting.
                    MessageViewer.GreetingInfoGet();
                    closeWindow?.Invoke();
                    break;
            }
            RecordCommand.RaiseCanExecuteChanged();
            StopCommand.RaiseCanExecuteChanged();
            PlayCommand.RaiseCanExecuteChanged();
            SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Stops listening; a recording under way stops and a take not saved is dropped.
        /// </summary>
        public override void Dispose()
        {
            CoreService.MessageFilePlayStateNotify -= OnViewerStateChanged;
            MessageViewer.Close();
            base.Dispose();
        }
    }
}
