/*
 * Voice carry-over settings page that mirrors AudioLogic: audio enabled, one-line VCO active, the
 * two-line VCO preference and a callback number. The constructor loads values through the setters,
 * then wraps the callback number in a private phone number view model that checks domestic
 * numbers. Only the callback number property is validated, and it must be present and valid only
 * when two-line VCO is chosen. Once validation succeeds, OnValidationSucceeded derives the VCO
 * preference and writes the values back to AudioLogic.
 */
using gardaLia.Logic;
using Common.ViewModels;
using System.Collections.Generic;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.Views;
using Localization = gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Settings
{
    public class VcoVM : SettingsCategory
    {
        /// <summary>
        /// Serves both as the change-notification name for VcoNumber and as the single validated
        /// property name, so the two stay matched through this one constant.
        /// </summary>
        private const string VCO_NUMBER = "VcoNumber";

        private static readonly IEnumerable<string> ValidatedPropertyNames = new string[] { VCO_NUMBER };

        private bool _isAudioEnabled;
        public bool IsAudioEnabled
        {
            get
            {

                return _isAudioEnabled;
            }
            set
            {
                if (_isAudioEnabled != value)
                {
                    _isAudioEnabled = value;
                    // The reported value is negated to fit the disable-audio key: enabling audio
                    // passes "False".
                    OnSettingChanged(((!value).ToString()), nameof(IsAudioEnabled), "uiDisableAudio");

                }
            }
        }

        private bool _isVcoActive;
        public bool IsVcoActive
        {
            get
            {

                return _isVcoActive;
            }
            set
            {
                if (_isVcoActive != value)
                {
                    _isVcoActive = value;
                    OnSettingChanged(value.ToString(), nameof(IsVcoActive), "VCOActive");
                }
            }
        }

        private bool _useTwoLine;
        public bool UseTwoLine
        {
            get
            {
                return _useTwoLine;
            }
            set
            {
                if (_useTwoLine != value)
                {
                    _useTwoLine = value;

                    if (value)
                    {
                        // One line VCO and two line VCO can't be on at the same time
                        _isVcoActive = false;
                        // The field is written directly, so no setting change is reported for
                        // IsVcoActive, only a property notification. Only this direction is
                        // enforced: setting IsVcoActive to true leaves UseTwoLine unchanged.
                        OnPropertyChanged(nameof(IsVcoActive));
                    }

                    OnSettingChanged(value.ToString(), nameof(UseTwoLine), "Use 2-Line VCO");
                }
            }
        }

        private PhoneNumberVM vcoNumber;
        public PhoneNumberVM VcoNumber
        {
            get
            {

                return vcoNumber;
            }
            set
            {
                if (vcoNumber != value)
                {
                    vcoNumber = value;
                    OnPropertyChanged(VCO_NUMBER);
                }
            }

        }

        public EnabledUserSettingsVM UserSettings
        {
            get
            {
                return EnabledUserSettingsVM.Instance;
            }
        }

        public VcoVM() : base(ValidatedPropertyNames)
        {
            // Because the setters run here, any loaded value that differs from the default false
            // also reaches OnSettingChanged.
            IsAudioEnabled = AudioLogic.IsAudioEnabled;
            IsVcoActive = AudioLogic.IsVcoActive;
            // Set after IsVcoActive, so a stored two-line preference clears IsVcoActive even when
            // AudioLogic reports it active.
            UseTwoLine = AudioLogic.VcoPreference == VCOTypes.TWO_LINE_VCO;

            var vcoItem = new VcoCallbackNumberVM();
            vcoItem.FormattedPhoneNumber = AudioLogic.VcoCallbackNumber;
            VcoNumber = vcoItem;

            // Subscribed after the initial number is assigned, so the handler was not yet attached
            // when the stored number was loaded.
            vcoItem.UnformattedPhoneNumberChanged += OnTwoLineNumberChanged;
        }


        public override void Dispose()
        {
            base.Dispose();

            VcoNumber.UnformattedPhoneNumberChanged -= OnTwoLineNumberChanged;
            VcoNumber.Dispose();
        }

        /// <summary>
        /// Precedence: two-line wins, then enabled audio gives full VCO, and otherwise there is no
        /// VCO. Example: UseTwoLine false and IsAudioEnabled true give FULL_VCO.
        /// </summary>
        protected override void OnValidationSucceeded()
        {
            if (UseTwoLine)
            {
                AudioLogic.VcoPreference = VCOTypes.TWO_LINE_VCO;
            }
            else if (IsAudioEnabled)
            {
                AudioLogic.VcoPreference = VCOTypes.FULL_VCO;
            }
            else
            {
                AudioLogic.VcoPreference = VCOTypes.NO_VCO;
            }

            AudioLogic.IsAudioEnabled = IsAudioEnabled;
            AudioLogic.IsVcoActive = IsVcoActive;

            // An empty number is also written, after formatting for the core. A non-empty number
            // is written only if it matches the domestic pattern, which matters when two-line VCO
            // is off and validation skips the number.
            if (string.IsNullOrEmpty(VcoNumber.UnformattedPhoneNumber) || VcoNumber.IsValid())
            {
                AudioLogic.VcoCallbackNumber = TextUtilities.FormatDialStringForCore(VcoNumber.UnformattedPhoneNumber);
            }
        }

        /// <summary>
        /// Executes SaveCommand, then returns the result of ValidateAll rather than anything the
        /// command produced.
        /// </summary>
        public bool Save()
        {
            SaveCommand.Execute(null);
            return ValidateAll();
        }

        protected override bool IsPropertyValid(string propertyName)
        {
            // A property is valid exactly when GetErrorMessage finds no message for it.
            return GetErrorMessage(propertyName) == null;
        }

        /// <summary>
        /// Only the callback number under two-line VCO can fail. An empty or whitespace-only number
        /// gives the blank message, and a number that fails IsValid gives the invalid message.
        /// </summary>
        protected override string GetErrorMessage(string propertyName)
        {
            if (propertyName == VCO_NUMBER && UseTwoLine)
            {
                if (string.IsNullOrWhiteSpace(VcoNumber.UnformattedPhoneNumber))
                {
                    return Localization.Localize.GetString(Localization.LocalizationNames.Error_VCOMsgCountBlank);
                }
                else if (!VcoNumber.IsValid())
                {
                    return Localization.Localize.GetString(Localization.LocalizationNames.Error_VCOMsgCountInvalid);
                }
            }

            return null;
        }

        protected override string GetErrorCaption()
        {
            return Localization.Localize.GetString(Localization.LocalizationNames.Error_VCOMsgCountCaption);
        }

        private void OnTwoLineNumberChanged()
        {
            // Reports the unformatted number on each change; the null-conditional passes null if
            // VcoNumber is unset.
            TelemetryManager.Instance.SettingItemClicked("uiVoiceCallbackNumber", VcoNumber?.UnformattedPhoneNumber, true);
        }

        public override string ToString()
        {
            return Localization.Localize.GetString(Localization.LocalizationNames.Label_VCO);
        }

        private class VcoCallbackNumberVM : PhoneNumberVM
        {
            internal override bool IsValid()
            {
                // The unformatted number counts as valid only if it matches Validator's domestic
                // phone pattern.
                return Validator.UnformattedDomesticPhoneRegex.IsMatch(UnformattedPhoneNumber);
            }
        }
    }
}
