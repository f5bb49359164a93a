using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Settings;
using gardaLia.ViewModels.SignMail;
using gardaLia.Views.Localization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace gardaLia.ViewModels
{
    public class SignMailGreetingSettingsVM : ViewModelBase
    {
        private SignMailPreferences GreetingPreferences; 
        private UserGreetingType currentGreetingType;
        /// <summary>
        /// Maps core greeting types to the three user choices; every recorded or roaming variant
        /// collapses to Custom.
        /// </summary>
        private Dictionary<SignMailGreetingType,UserGreetingType> CoreToUserLookup = new Dictionary<SignMailGreetingType,UserGreetingType>();
        public enum UserGreetingType
        {
            Default,
            Custom,
            None
        }

        public SignMailGreetingSettingsVM()
        {
            CoreToUserLookup.Add(SignMailGreetingType.Default,UserGreetingType.Default);
            CoreToUserLookup.Add(SignMailGreetingType.None, UserGreetingType.None);
            CoreToUserLookup.Add(SignMailGreetingType.RoamingVideo, UserGreetingType.Custom);
            CoreToUserLookup.Add(SignMailGreetingType.RecordedVideoAndRoamingText, UserGreetingType.Custom);
            CoreToUserLookup.Add(SignMailGreetingType.RecordedText, UserGreetingType.Custom);

            // Throws if the stored preference is missing from the lookup, so new core types must
            // be added above.
            CurrentGreetingType = CoreToUserLookup[PropertyManager.GreetingPreference.Value];
            ConferenceManager.SignMailGreetingInfoReceived += PopulateGreetingInfo;
            PropertyManager.GreetingPreferenceChanged += OnGreetingPreferenceChanged;
            // The reply arrives through SignMailGreetingInfoReceived, so the handler is attached
            // before the request.
            MessageViewer.GreetingInfoGet();
            UserSettings = EnabledUserSettingsVM.Instance;


            SetGreetingTypeCommand = new BasicCommand<string>(SetGreetingType, CanSetGreetingType);

            PlayCommand = new BasicCommand(Play, CanPlay);
            RecordCommand = new BasicCommand(Record, CanRecord);
            ReviewDefaultCommand = new BasicCommand(ReviewDefault, CanReviewDefault);
        }

        private void OnGreetingPreferenceChanged(SignMailGreetingType greetingType)
        {
            CurrentGreetingType = CoreToUserLookup[greetingType];
            RefreshCommands();
        }

        public EnabledUserSettingsVM UserSettings
        { get; set;
        }


        public UserGreetingType CurrentGreetingType
        {
            get
            {
                return currentGreetingType;
            }
            set
            {
                currentGreetingType = value;
                OnPropertyChanged("CurrentGreetingType");
            }
        }
        /// <summary>
        /// Returns false only when Custom is chosen but no preferences have loaded yet, after
        /// telling the user.
        /// </summary>
        public async Task<bool> Save()
        {
            SignMailGreetingType greetingType = SignMailGreetingType.None;
            switch (CurrentGreetingType)
            {
                case UserGreetingType.Default:
                    {
                        greetingType = SignMailGreetingType.Default;
                    }
                    break;
                case UserGreetingType.None:
                    {
                        greetingType = SignMailGreetingType.None;
                    }
                    break;
                default:
                    {
                        if (GreetingPreferences == null)
                        {
                            string caption = Localize.GetString(LocalizationNames.SignMailExpressAsYouGoNoCustomGreeting);
                            string message = Localize.GetString(LocalizationNames.SignMailExpressAsYouGoNoCustomGreetingDetails);
                            await MessageBoxEx.Show(caption, message);
                            return false;
                        }
                        // Custom saves whichever personal kind was last recorded.
                        greetingType = GreetingPreferences.PersonalGreetingType;
                    }
                    break;
            }

            // Without loaded preferences nothing is sent, yet Default or None still reports
            // success.
            if (GreetingPreferences != null)
            {
                MessageViewer.GreetingPreferenceSet(new SignMailPreferences()
                {
                    GreetingType = greetingType,
                    GreetingEnabled = GreetingPreferences.GreetingEnabled,
                    GreetingText = GreetingPreferences.GreetingText,
                    PersonalGreetingType = GreetingPreferences.PersonalGreetingType
                }); 
            }

            return true;
        }


        #region Commands
        public BasicCommand<string> SetGreetingTypeCommand
        {
            get;set;
        }

        private bool CanSetGreetingType(object param)
        {
            // All choices stay disabled until the default greeting info has arrived.
            return DefaultGreetingInfo != null;
        }

        private void SetGreetingType(string param)
        {
            UserGreetingType greetingType;
            // Unknown parameter strings are ignored, but command states are still refreshed.
            if (Enum.TryParse<UserGreetingType>(param,out greetingType))
            {
                if (CurrentGreetingType != greetingType)
                {
                    TelemetryManager.Instance.SettingItemClicked("SignMail Greeting Type",greetingType.ToString());
                    CurrentGreetingType = greetingType;
                }
            }
            RefreshCommands();
        }

        public BasicCommand RecordCommand
        {
            get;private set;
        }

        private void Record()
        {
            SignMailGreetingRecordVM greetingRecord = NavigationPresenter.InitiateSignMailGreetingRecord(DefaultGreetingInfo, PersonalGreetingInfo, GreetingPreferences);
            // GreetingPreferences is dereferenced here, which CanRecord guarantees is non-null.
            if (greetingRecord != null && greetingRecord.DialogResult)
            {
                switch (greetingRecord.PersonalGreetingTypeSelection)
                {
                    case SignMailGreetingRecordVM.PersonalGreetingType.VideoOnly:
                        GreetingPreferences.GreetingText = greetingRecord.StoredText;
                        GreetingPreferences.PersonalGreetingType = SignMailGreetingType.RoamingVideo;
                        // Preferences are sent before GreetingType is updated, so the sent copy
                        // still holds the previous greeting type.
                        MessageViewer.GreetingPreferenceSet(GreetingPreferences);
                        GreetingPreferences.GreetingType = SignMailGreetingType.RoamingVideo;
                        break;
                    case SignMailGreetingRecordVM.PersonalGreetingType.VideoAndText:
                        GreetingPreferences.GreetingText = greetingRecord.Recorder.GreetingText;
                        GreetingPreferences.PersonalGreetingType = SignMailGreetingType.RecordedVideoAndRoamingText;
                        MessageViewer.GreetingPreferenceSet(GreetingPreferences);
                        GreetingPreferences.GreetingType = SignMailGreetingType.RecordedVideoAndRoamingText;
                        break;
                    case SignMailGreetingRecordVM.PersonalGreetingType.TextOnly:
                        GreetingPreferences.GreetingText = greetingRecord.Recorder.GreetingText;
                        GreetingPreferences.PersonalGreetingType = SignMailGreetingType.RecordedText;
                        MessageViewer.GreetingPreferenceSet(GreetingPreferences);
                        GreetingPreferences.GreetingType = SignMailGreetingType.RecordedText;
                        break;
                }
                // Any recorded kind maps back to Custom.
                this.CurrentGreetingType = CoreToUserLookup[GreetingPreferences.GreetingType];
            }
        }

        private bool CanRecord()
        {
            return DefaultGreetingInfo != null && GreetingPreferences != null && CurrentGreetingType == UserGreetingType.Custom;
        }

        public BasicCommand ReviewDefaultCommand
        {
            get; private set;
        }
        private void ReviewDefault()
        {
            NavigationPresenter.ShowSignMailGreetingPreviewVideo(DefaultGreetingInfo.Url1, DefaultGreetingInfo.Url2);
        }
        private bool CanReviewDefault()
        {
            return CurrentGreetingType == UserGreetingType.Default && DefaultGreetingInfo != null;
        }

        public BasicCommand PlayCommand
        {
            get;
            private set;
        }

        private void Play()
        {
            // Play is guarded by CanPlay; the default branch covers RoamingVideo and any other
            // kind.
            switch (GreetingPreferences.PersonalGreetingType)
            {
                case SignMailGreetingType.RecordedVideoAndRoamingText:
                    NavigationPresenter.ShowSignMailGreetingPreviewVideo(PersonalGreetingInfo.Url1, PersonalGreetingInfo.Url2, GreetingPreferences.GreetingText);
                    break;
                case SignMailGreetingType.RecordedText:
                    NavigationPresenter.ShowSignMailGreetingPreviewTextOnly(GreetingPreferences.GreetingText);
                    break;
                default: // RoamingVideo
                    NavigationPresenter.ShowSignMailGreetingPreviewVideo(PersonalGreetingInfo.Url1, PersonalGreetingInfo.Url2, string.Empty);
                    break;
            }
            
        }
        /// <summary>
        /// Text-only needs just the preferences; video kinds also need the personal greeting info.
        /// </summary>
        private bool CanPlay()
        {
            if (GreetingPreferences == null)
            {
                return false;
            }
            switch (GreetingPreferences.PersonalGreetingType) // GreetingPreferences can be null during initialization
            {
                case SignMailGreetingType.RecordedVideoAndRoamingText:
                    return PersonalGreetingInfo != null && GreetingPreferences != null;
                case SignMailGreetingType.RecordedText:
                    return GreetingPreferences != null;
                default: // RoamingVideo
                    return PersonalGreetingInfo != null;
            }
        }
        #endregion

        /// <summary>
        /// The first reply also sets the selection; later replies go to UpdateGreetingInfo, which
        /// leaves the user's current choice alone.
        /// </summary>
        private void PopulateGreetingInfo(SignMailGreetingInfoItem defaultGreetingInfo, SignMailGreetingInfoItem personalGreetingInfo)
        {
            ConferenceManager.SignMailGreetingInfoReceived -= PopulateGreetingInfo;
            ConferenceManager.SignMailGreetingInfoReceived += UpdateGreetingInfo;
            UpdateGreetingInfo(defaultGreetingInfo, personalGreetingInfo);
            // Relies on UpdateGreetingInfo having just loaded GreetingPreferences.
            CurrentGreetingType = CoreToUserLookup[GreetingPreferences.GreetingType];
            RefreshCommands();
        }
        private void UpdateGreetingInfo(SignMailGreetingInfoItem defaultGreetingInfo, SignMailGreetingInfoItem personalGreetingInfo)
        {
            DefaultGreetingInfo = defaultGreetingInfo;
            PersonalGreetingInfo = personalGreetingInfo;
            GreetingPreferences = MessageViewer.GreetingPreferenceGet();
            RefreshCommands();
        }

        public override void Dispose()
        {
            // PopulateGreetingInfo is not removed here, so it stays attached if no reply ever
            // arrived.
            ConferenceManager.SignMailGreetingInfoReceived -= UpdateGreetingInfo;
            PropertyManager.GreetingPreferenceChanged -= OnGreetingPreferenceChanged;
            base.Dispose();
        }


        /// <summary>
        /// Called after any change to the greeting info, preferences or current type, because all
        /// four CanExecute checks read them.
        /// </summary>
        private void RefreshCommands()
        {
            PlayCommand.RaiseCanExecuteChanged();
            RecordCommand.RaiseCanExecuteChanged();
            ReviewDefaultCommand.RaiseCanExecuteChanged();
            SetGreetingTypeCommand.RaiseCanExecuteChanged();
        }

        private SignMailGreetingInfoItem DefaultGreetingInfo;
        private SignMailGreetingInfoItem PersonalGreetingInfo;

        public override string ToString()
        {
            return Localize.GetString(LocalizationNames.MyVRSSignMailGreeting);
        }
    }
}
