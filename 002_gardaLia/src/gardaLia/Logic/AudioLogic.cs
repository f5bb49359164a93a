/*
 * Keeps three phone settings (callback number, VCO preference, VCO active) in step with the
 * matching ConferenceManager fields and with the audio-enabled setting. A public setter stores the
 * value, copies all three values to ConferenceManager with UpdateConferenceManager, and then sends
 * the property. Settings that arrive from CoreService go through the same copy. An incoming
 * VCOPreference also re-runs EnsureCorrectVcoValues, which brings the preference and audio flag
 * back to a consistent pair. Setting the preference to Enabled also turns audio on.
 */
using gardaLia.Engine;
using System.ComponentModel;

namespace gardaLia.Logic
{
    public static class AudioLogic
    {
        #region Private Properties
        private const int StorageLocation_Persistent = 0;
        private const int StorageLocation_Temporary = 1;

        private static readonly StringProperty uiVoiceCallbackNumber = new StringProperty("uiVoiceCallbackNumber", PropertyType.SelraZoPhone);
        private static readonly EnumProperty<VCOTypes> _vcoPreference = new EnumProperty<VCOTypes>("VCOPreference", PropertyType.SelraZoPhone, VCOTypes.Disabled);
        private static readonly BoolProperty _vcoActive = new BoolProperty("VCOActive", PropertyType.SelraZoPhone, false);
        #endregion

        #region event Handlers
        /// <summary>
        /// Runs once, before the first use of any member. It subscribes both handlers before
        /// normalizing, so preference changes made inside EnsureCorrectVcoValues reach
        /// OnVcoPreference_PropertyChanged.
        /// </summary>
        static AudioLogic()
        {
            _vcoPreference.PropertyChanged += OnVcoPreference_PropertyChanged;
            CoreService.ReceivedPhoneSetting += CoreService_ReceivedPhoneSetting;
            EnsureCorrectVcoValues();
        }

        public static event System.Action<VCOTypes> VcoPreferenceChanged;
        public static event System.Action<bool> AudioEnabledChanged;
        #endregion

        #region Public Methods & Properties
        public static string VcoCallbackNumber
        {
            get { return uiVoiceCallbackNumber.Value; }
            set
            {
                uiVoiceCallbackNumber.Value = value;
                UpdateConferenceManager();
                uiVoiceCallbackNumber.Send();
            }
        }
        public static VCOTypes VcoPreference
        {
            get { return _vcoPreference.Value; }
            set
            {
                _vcoPreference.Value = value;
                UpdateConferenceManager();
                _vcoPreference.Send();
            }
        }
        public static bool IsVcoActive
        {
            get { return _vcoActive.Value; }
            set
            {
                _vcoActive.Value = value;
                UpdateConferenceManager();
                _vcoActive.Send();
            }
        }

        /// <summary>
        /// The setter does nothing when the value is unchanged, so AudioEnabledChanged fires only
        /// on a real change and the property is not sent again.
        /// </summary>
        public static bool IsAudioEnabled
        {
            get
            {
                return PropertyManager.EnableAudio.Value;
            }
            set
            {
                if (PropertyManager.EnableAudio.Value != value)
                {
                    PropertyManager.EnableAudio.Value = value;
                    PropertyManager.EnableAudio.Send();
                    AudioEnabledChanged?.Invoke(value);
                }
            }
        }


        #endregion

        /// <summary>
        /// Copies all three current values in one go, so any caller that changed only one of them
        /// still leaves ConferenceManager fully in step.
        /// </summary>
        private static void UpdateConferenceManager()
        {
            ConferenceManager._vcoCallbackNumber = uiVoiceCallbackNumber.Value;
            ConferenceManager._vcoType = _vcoPreference.Value;
            ConferenceManager._useVco = _vcoActive.Value;
        }

        private static void OnVcoPreference_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Enabled preference implies audio on; other preferences leave the audio flag as it
            // is.
            if (_vcoPreference.Value == VCOTypes.Enabled)
            {
                IsAudioEnabled = true;
            }
            UpdateConferenceManager();
            VcoPreferenceChanged?.Invoke(VcoPreference);
        }

        /// <summary>
        /// Setting names not listed here are ignored. Only VCOPreference triggers the full
        /// normalization; the other two only refresh ConferenceManager.
        /// </summary>
        private static void CoreService_ReceivedPhoneSetting(string settingName, string settingValue)
        {
            switch (settingName)
            {
                case "VCOPreference":
                    EnsureCorrectVcoValues();
                    break;
                case "VCOActive":
                case "uiVoiceCallbackNumber":
                    UpdateConferenceManager();
                    break;
            }
        }
        /// <summary>
        /// Applies these rules in order. CallbackOnly with a null or blank callback number becomes
        /// Enabled. Disabled while audio is on becomes Enabled. Enabled while audio is off turns
        /// audio on. For example, Disabled with audio on ends as Enabled with audio on. After that,
        /// a missing stored value is replaced with its default, and both properties are sent.
        /// </summary>
        private static void EnsureCorrectVcoValues()
        {
            bool hasCallbackNumber = !string.IsNullOrWhiteSpace(uiVoiceCallbackNumber.Value);

            if (VcoPreference == VCOTypes.CallbackOnly && !hasCallbackNumber)
            {
                VcoPreference = VCOTypes.Enabled;
            }
            else
            {
                // The branch above goes through the VcoPreference setter, which already updates
                // ConferenceManager, so only this path needs the explicit call.
                UpdateConferenceManager();
            }
            if (VcoPreference == VCOTypes.Disabled && IsAudioEnabled)
            {
                VcoPreference = VCOTypes.Enabled;
            }
            else if (VcoPreference == VCOTypes.Enabled && !IsAudioEnabled)
            {
                IsAudioEnabled = true;
            }
            if (!_vcoPreference.Exists)
            {
                _vcoPreference.Value = _vcoPreference.DefaultValue;
            }
            _vcoPreference.Send();

            if (!uiVoiceCallbackNumber.Exists)
            {
                uiVoiceCallbackNumber.Value = uiVoiceCallbackNumber.DefaultValue;
            }
            uiVoiceCallbackNumber.Send();
        }

    }
}
