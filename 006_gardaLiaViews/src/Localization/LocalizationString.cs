using System.Windows;


namespace gardaLia.Views.Localization
{
    /// <summary>
    /// A static class to retrieve dynamic strings safely
    /// </summary>
    public static class LocalizationString
    {
        /// <summary>
        /// Enumeration holding the names of the dynamic strings
        /// </summary>
        /// <remarks>
        /// The values need to be in alphabetic order to prevent merge conflicts
        /// The values need to match the values in Localization.Resources
        /// </remarks>
        public enum Names
        {
            /// <summary>
            /// Each member name must match a string resource key exactly, because the lookup uses
            /// the name's text. The numeric values are never used, so reordering members does not
            /// change any lookup.
            /// </summary>
            CameraControlAutoExposure,
            CameraControlAutoExposurePriorityExposure,
            CameraControlAutoExposurePriorityFramerate,
            CameraControlExposure,
            CameraControlScanModeInterlace,
            CameraControlScanModeProgressive,
            CameraControlUnknown,
            CallEncryption128,
            CallEncryption256,
            CallEncryptionGroupCall,
            CallEncryptionIsEncrypted,
            CallEncryptionIsNot,
            CallEncryptionIsWithEnd,
            CallEncryptionIsWithStart,
            CallEncryptionNoLonger,
            ConfirmHangupText,
            ConfirmHangupTitle,
            Connecting,
            CoreOffline,
            DeleteUser,
            InputError,
            LoginErrorAuthentication,
            LoginErrorFailed,
            LoginErrorInvalidCharacterLine1,
            LoginErrorInvalidCharacterLine2,
            LoginErrorMissingPassword,
            LoginErrorPhoneNumber,
            LoginFailed,
            LoggedOutErrorOtherUser,
            LoggedOutErrorPasswordChanged,
            PasswordValidationError,
            PowerlineAmericas,
            PowerlineAutomatic,
            PowerlineDisabled,
            PowerlineEurope,
            StatusSigningIn,
            TerpNetNotFound,
            VRSAnnouncePrefix,
            VideoQualityBackLightCompensation,
            VideoQualityBrightness,
            VideoQualityColorEnable,
            VideoQualityContrast,
            VideoQualityDigitalMultiplier,
            VideoQualityDigitalMultiplierLimit,
            VideoQualityGain,
            VideoQualityGamma,
            VideoQualityHue,
            VideoQualityPowerlineFrequency,
            VideoQualitySaturation,
            VideoQualitySharpness,
            VideoQualityWhiteBalance,
            ViewModeFull,
            ViewModeSideBySide,
            ViewModeStandard,
            WindowTitleLogin,
            WindowTitleMain,
            WindowTitleServer,
            WindowTitleVersion
        }
        /// <summary>
        /// Return the localized string for the enumerated key given
        /// </summary>
        /// <param name="name">Enumerated key for localized string</param>
        /// <returns>Localized string</returns>
        public static string GetString( Names name )
        {
            // The enum member's name is the resource key, so renaming a member silently changes
            // which resource is looked up. A key that is missing or maps to a non-string resource
            // falls through to the empty string rather than throwing.
            if( Application.Current.TryFindResource( name.ToString() ) is string value )
            {
                // Only string resources are returned; a resource of another type with the same key
                // is treated as missing.
                return value;
            }
            // Callers always get a non-null string, so a missing translation shows as blank text
            // instead of raising an error.
            return "";
        }
    }
}
