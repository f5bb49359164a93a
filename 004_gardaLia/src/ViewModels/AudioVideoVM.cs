using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;

namespace gardaLia.ViewModels
{
    /// <summary>
    /// Microphone privacy (mute) as the main window's privacy button shows and toggles it.
    /// </summary>
    public class AudioVM : ViewModelBase
    {
        private bool _isPrivacyOn;

        public AudioVM()
        {
            _isPrivacyOn = ConferenceManager.AudioPrivacy;
            TogglePrivacyCommand = new RelayCommand(o => IsPrivacyOn = !IsPrivacyOn);
            ConferenceManager.AudioPrivacyChanged += OnAudioPrivacyChanged;
        }

        public ICommand TogglePrivacyCommand { get; private set; }

        /// <summary>Setting it mutes or unmutes the microphone and keeps the choice.</summary>
        public bool IsPrivacyOn
        {
            get { return _isPrivacyOn; }
            set
            {
                if (_isPrivacyOn == value)
                    return;
                _isPrivacyOn = value;
                // The engine setter keeps the choice (PropertyManager.AudioPrivacy), mutes the media and raises AudioPrivacyChanged.
                if (ConferenceManager.AudioPrivacy != value)
                    ConferenceManager.AudioPrivacy = value;
                OnPropertyChanged("IsPrivacyOn");
            }
        }

        private void OnAudioPrivacyChanged()
        {
            _isPrivacyOn = ConferenceManager.AudioPrivacy;
            OnPropertyChanged("IsPrivacyOn");
        }

        public override void Dispose()
        {
            base.Dispose();
            ConferenceManager.AudioPrivacyChanged -= OnAudioPrivacyChanged;
        }
    }

    /// <summary>
    /// Camera privacy as the main window's privacy button shows and toggles it.
    /// </summary>
    public class VideoVM : ViewModelBase
    {
        private bool _isPrivacyOn;

        public VideoVM()
        {
            _isPrivacyOn = CallServicesModel.VideoPrivacy;
            TogglePrivacyCommand = new RelayCommand(o => CallServicesModel.SetLocalVideoPrivacy(!IsPrivacyOn));
            CallServicesModel.AnnounceLocalVideoPrivacy += OnLocalVideoPrivacy;
        }

        public ICommand TogglePrivacyCommand { get; private set; }

        public bool IsPrivacyOn
        {
            get { return _isPrivacyOn; }
            set
            {
                if (_isPrivacyOn == value)
                    return;
                _isPrivacyOn = value;
                OnPropertyChanged("IsPrivacyOn");
            }
        }

        private void OnLocalVideoPrivacy(bool isPrivacyOn) => IsPrivacyOn = isPrivacyOn;

        public override void Dispose()
        {
            base.Dispose();
            CallServicesModel.AnnounceLocalVideoPrivacy -= OnLocalVideoPrivacy;
        }
    }
}
