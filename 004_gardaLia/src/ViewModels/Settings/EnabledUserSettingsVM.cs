/*
 * A single shared instance turns PropertyManager's core properties and the interface mode into
 * bindable flags. It forwards each property change as a PropertyChanged notification and, for some
 * properties, as a typed event that non-view code can subscribe to. Flags derived from the mode
 * are computed again on every read, so one mode change raises all of them through RaiseAll.
 * Phone-group membership is the only cached value: it is queried again whenever CoreService
 * reports account or ring-group info, and announced only when it flips. All subscriptions are made
 * once, in the private constructor.
 */
using System;
using System.ComponentModel;
using Common.ViewModels;
using gardaLia.Engine;

namespace gardaLia.ViewModels.Settings
{
    /// <summary>
    /// What the account's settings and the interface mode let the user do, with a change event for
    /// each feature the views follow.
    /// </summary>
    public class EnabledUserSettingsVM : ViewModelBase
    {
        /// <summary>
        /// Created by the static initializer; the constructor is private, so every subscriber
        /// shares this one object and its events.
        /// </summary>
        public static EnabledUserSettingsVM Instance { get; } = new EnabledUserSettingsVM();

        /// <summary>
        /// Starts false and stays false until the first account or ring-group notification arrives,
        /// whatever the actual membership.
        /// </summary>
        private bool _isInMyPhoneGroup;

        private EnabledUserSettingsVM()
        {
            // Every mode-derived name is raised before the typed event, so bindings are told
            // first; the event carries the new mode read through UserInterfaceMode.
            PropertyManager.UserInterfaceMode.PropertyChanged += (s, e) => { RaiseAll(); UserInterfaceModeChanged?.Invoke(UserInterfaceMode); };
            Follow(PropertyManager.LDAPEnabled, "IsLdapEnabled", () => LdapEnabledChanged?.Invoke(IsLdapEnabled));
            Follow(PropertyManager.IsFavoritesEnabled, "IsFavoritesEnabled", () => FavoritesEnabledChanged?.Invoke(IsFavoritesEnabled));
            // Null is passed where no typed event exists. The two image properties both feed
            // IsPhotoVisible, so a change to either raises that same name.
            Follow(PropertyManager.IsInternetSearchEnabled, "IsInternetSearchEnabled", null);
            Follow(PropertyManager.IsDtmfEnabled, "IsDtmfEnabled", null);
            Follow(PropertyManager.ContactImagesEnabled, "IsPhotoVisible", null);
            Follow(PropertyManager.DisplayContactImages, "IsPhotoVisible", null);
            Follow(PropertyManager.VideoMessageEnabled, "VideoMessageEnabled", () => VideoMessageEnabledChanged?.Invoke(VideoMessageEnabled));
            // Both handlers ignore their arguments and ask CoreServicesModel for membership again.
            CoreService.UserAccountInfoReceived += info => UpdateIsInMyPhoneGroup();
            CoreService.RingGroupInfoChanged += (info, list) => UpdateIsInMyPhoneGroup();
        }

        public event Action<InterfaceMode> UserInterfaceModeChanged;
        public event Action<bool> LdapEnabledChanged;
        public event Action<bool> FavoritesEnabledChanged;
        public event Action<bool> VideoMessageEnabledChanged;
        public event Action<bool> IsInMyPhoneGroupChanged;

        public InterfaceMode UserInterfaceMode => PropertyManager.UserInterfaceMode.Value;

        /// <summary>Interpreter (agent) stations: VRS and medical interpreting.</summary>
        public bool IsAgentInterfaceMode => UserInterfaceMode == InterfaceMode.InterpreterVRS || UserInterfaceMode == InterfaceMode.InterpreterMedical;

        public bool IsHearingMode => UserInterfaceMode == InterfaceMode.Hearing;

        public bool InterfaceModeAllowsVideoPrivacy => !IsAgentInterfaceMode && UserInterfaceMode != InterfaceMode.Kiosk;

        /// <summary>
        /// For example, MediumPad, Simplified, Kiosk and both interpreter modes give false, while
        /// Hearing gives true.
        /// </summary>
        public bool InterfaceModeAllowsDetailsView =>
            !IsAgentInterfaceMode && UserInterfaceMode != InterfaceMode.MediumPad && UserInterfaceMode != InterfaceMode.Simplified && UserInterfaceMode != InterfaceMode.Kiosk;

        /// <summary>
        /// Resizing follows the details view exactly, so changing that rule changes both
        /// properties.
        /// </summary>
        public bool InterfaceModeAllowsDetailsResizing => InterfaceModeAllowsDetailsView;

        /// <summary>Relay calls (and 911 through relay) are for deaf users' stations, not hearing or interpreter ones.</summary>
        public bool InterfaceModeAllowsVrsCalls => !IsHearingMode && !IsAgentInterfaceMode;

        public bool InterfaceModeAllowsNotifications => !IsAgentInterfaceMode;

        /// <summary>Interpreter stations answer through the remote control (VRCL) when it is connected.</summary>
        public bool InterfaceModePrefersVrclControl => IsAgentInterfaceMode;

        /// <summary>Interpreter stations are updated by their administrators, not by the user.</summary>
        public bool AllowUpdates => !IsAgentInterfaceMode;

        public bool IsLdapEnabled => PropertyManager.LDAPEnabled.Value;

        public bool IsFavoritesEnabled => PropertyManager.IsFavoritesEnabled.Value;

        public bool IsInternetSearchEnabled => PropertyManager.IsInternetSearchEnabled.Value;

        public bool IsDtmfEnabled => PropertyManager.IsDtmfEnabled.Value;

        public bool IsPhotoVisible => PropertyManager.ContactImagesEnabled.Value && PropertyManager.DisplayContactImages.Value;

        public bool VideoMessageEnabled => PropertyManager.VideoMessageEnabled.Value;

        public bool IsInMyPhoneGroup => _isInMyPhoneGroup;

        private void UpdateIsInMyPhoneGroup()
        {
            bool value = CoreServicesModel.IsUserAccountInMyPhoneGroup();
            // A repeated notification with the same membership returns here, so neither
            // PropertyChanged nor IsInMyPhoneGroupChanged fires twice.
            if (value == _isInMyPhoneGroup)
                return;
            _isInMyPhoneGroup = value;
            OnPropertyChanged("IsInMyPhoneGroup");
            IsInMyPhoneGroupChanged?.Invoke(value);
        }

        /// <summary>
        /// The name is passed unchecked to OnPropertyChanged, so it must match a property of this
        /// class; raise runs after the notification.
        /// </summary>
        private void Follow(CoreProperty property, string name, Action raise)
        {
            property.PropertyChanged += (object s, PropertyChangedEventArgs e) =>
            {
                OnPropertyChanged(name);
                raise?.Invoke();
            };
        }

        private void RaiseAll()
        {
            // This list must name every property derived from UserInterfaceMode; a mode-based
            // property left out would not refresh when the mode changes.
            foreach (string name in new[] { "UserInterfaceMode", "IsAgentInterfaceMode", "IsHearingMode", "InterfaceModeAllowsVideoPrivacy", "InterfaceModeAllowsDetailsView",
                                            "InterfaceModeAllowsDetailsResizing", "InterfaceModeAllowsVrsCalls", "InterfaceModeAllowsNotifications", "InterfaceModePrefersVrclControl", "AllowUpdates" })
                OnPropertyChanged(name);
        }
    }
}
