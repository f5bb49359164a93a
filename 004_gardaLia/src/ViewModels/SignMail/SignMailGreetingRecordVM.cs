using System.Windows;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;

namespace gardaLia.ViewModels.SignMail
{
    /// <summary>
    /// Chooses the kind of personal greeting: the recorded video alone, the video with text, or
    /// text only, and edits the text. The caller reads the choice once the window has closed.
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
        private PersonalGreetingType personalGreetingTypeSelection;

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
        }

        public Window LocalWindow { get; set; }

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

        /// <summary>
        /// Video kinds need a recorded personal video; kinds with text need some text.
        /// </summary>
        internal bool CanSave()
        {
            if (PersonalGreetingTypeSelection != PersonalGreetingType.TextOnly && !HasPersonalVideo())
                return false;
            return PersonalGreetingTypeSelection == PersonalGreetingType.VideoOnly || !string.IsNullOrWhiteSpace(Recorder.GreetingText);
        }

        private bool HasPersonalVideo()
        {
            return personalGreetingInfo != null;
        }

        private void Save()
        {
            DialogResult = true;
            LocalWindow?.Close();
        }

        private void Cancel()
        {
            DialogResult = false;
            LocalWindow?.Close();
        }

        private void Play()
        {
            NavigationPresenter.ShowSignMailGreetingPreviewVideo(personalGreetingInfo.Url1, personalGreetingInfo.Url2,
                PersonalGreetingTypeSelection == PersonalGreetingType.VideoOnly ? string.Empty : Recorder.GreetingText);
        }
    }
}
