/*
 * Declares the application's settings as static property objects, each bound to a stored key and
 * to PropertyType System or Implementation. Static events report initialization, a software
 * version change, and changes to rings before greeting, greeting preference and NAT traversal. The
 * Category and ReadOnly attributes from System.ComponentModel only label properties for tools that
 * read that metadata. UpdateProperties is the start-up pass that seeds speed defaults and compares
 * the stored version. The raise_ methods and the private On...PropertyChanged handlers turn
 * stored-value changes into event calls, and the bool helpers map true and false to 1 and 0.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using gardaLia;
using gardaLia.Engine;
using WillowPM;

namespace gardaLia.Engine
{
	public partial class PropertyManager
	{
		/// <summary>
		/// Read through IsInitialized; starts false.
		/// </summary>
		private static bool initialized = false;

		/// <summary>
		/// Matches the text of the Category("URIs") labels below.
		/// </summary>
		private const string URIs = "URIs";

		/// <summary>
		/// Uses the same key as CoreSettings.MaxSendSpeed. UpdateProperties calls SendDefaultToCore
		/// on this and on MaxReceiveSpeed on every run.
		/// </summary>
		[Category("Network")]
		public static readonly IntProperty MaxSendSpeed = new IntProperty("cmCallMaxSendSpeed", PropertyType.System);

		[Category("Network")]
		public static readonly IntProperty MaxReceiveSpeed = new IntProperty("cmCallMaxRecvSpeed", PropertyType.System);

		/// <summary>
		/// Each service URL below is paired with an Alt twin whose key adds an "Alt" suffix.
		/// </summary>
		[Category("URIs")]
		public static readonly StringProperty CoreServiceUrl1 = new StringProperty("cmPropertyListUrl", PropertyType.System);

		[Category("URIs")]
		public static readonly StringProperty CoreServiceUrlAlt1 = new StringProperty("cmPropertyListUrlAlt", PropertyType.System);

		[Category("URIs")]
		public static readonly StringProperty StateNotifyServiceUrl1 = new StringProperty("cmStateNotifyServerURL", PropertyType.System);

		[Category("URIs")]
		public static readonly StringProperty StateNotifyServiceUrlAlt1 = new StringProperty("cmStateNotifyServerURLAlt", PropertyType.System);

		[Category("URIs")]
		public static readonly StringProperty MessageServiceUrl1 = new StringProperty("cmXMMessageServerUrl", PropertyType.System);

		[Category("URIs")]
		public static readonly StringProperty MessageServiceUrlAlt1 = new StringProperty("cmXMMessageServerUrlAlt", PropertyType.System);

		[Category("URIs")]
		public static readonly StringProperty VrsServer = new StringProperty("cmVRSServer", PropertyType.System);

		[Category("URIs")]
		public static readonly StringProperty VrsAltServer = new StringProperty("cmVRSServerAlt", PropertyType.System);

		[Category("URIs")]
		public static readonly StringProperty SipPublicDomainOverride = new StringProperty("SipPublicDomainOverride", PropertyType.System);

		[Category("URIs")]
		public static readonly StringProperty SipPublicDomainAltOverride = new StringProperty("SipPublicDomainAltOverride", PropertyType.System);

		[Category("URIs")]
		public static readonly StringProperty SipPrivateDomainOverride = new StringProperty("SipPrivateDomainOverride", PropertyType.System);

		[Category("URIs")]
		public static readonly StringProperty SipPrivateDomainAltOverride = new StringProperty("SipPrivateDomainAltOverride", PropertyType.System);

		public static readonly BoolProperty OpenOnStartup = new BoolProperty("OpenOnStartup", PropertyType.System);

		/// <summary>
		/// Unlike the neighbouring flags this one is PropertyType.Implementation, though
		/// CoreSettings.DTMFEnabled names the same key.
		/// </summary>
		public static readonly BoolProperty IsDtmfEnabled = new BoolProperty("DTMFEnabled", PropertyType.Implementation);

		/// <summary>
		/// The key is "ContactFavoriteEnabled", the value of CoreSettings.FavoritesEnabled.
		/// </summary>
		public static readonly BoolProperty IsFavoritesEnabled = new BoolProperty("ContactFavoriteEnabled", PropertyType.System);

		public static readonly BoolProperty IsBlockCallerIDEnabled = new BoolProperty("BlockCallerIdEnabled", PropertyType.System);

		public static readonly BoolProperty IsBlockAnonymousCallerIDEnabled = new BoolProperty("BlockAnonymousCalls", PropertyType.System);

		public static readonly BoolProperty IsGvcEnabled = new BoolProperty("GroupVideoChatEnabled", PropertyType.System);

		public static readonly BoolProperty CaptureWidescreen = new BoolProperty("cmCaptureWideScreen", PropertyType.System);

		public static readonly BoolProperty EnableH265 = new BoolProperty("cmEnableH265", PropertyType.System);

		public static readonly BoolProperty EnableUSBFlasher = new BoolProperty("EnableUSBFlasher", PropertyType.Implementation);

		public static readonly BoolProperty CallTransferEnabled = new BoolProperty("CallTransferEnabled", PropertyType.System);

		[Category("LDAP")]
		public static readonly BoolProperty LDAPEnabled = new BoolProperty("LDAPDirectoryEnabled", PropertyType.System);

		[Category("LDAP")]
		public static readonly StringProperty LDAPServer = new StringProperty("LDAPDirectoryServer", PropertyType.System);

		[Category("LDAP")]
		public static readonly IntProperty LDAPServerPort = new IntProperty("LDAPDirectoryServerPort", PropertyType.System);

		[Category("LDAP")]
		public static readonly BoolProperty LDAPServerUseSSL = new BoolProperty("LDAPServerUseSSL", PropertyType.System);

		[Category("LDAP")]
		public static readonly StringProperty LDAPDomainBase = new StringProperty("LDAPDirectoryBase", PropertyType.System);

		[Category("LDAP")]
		public static readonly StringProperty LDAPTelephoneNumberField = new StringProperty("LDAPTelephoneFields", PropertyType.System);

		[Category("LDAP")]
		public static readonly StringProperty LDAPHomeNumberField = new StringProperty("LDAPHomeFields", PropertyType.System);

		[Category("LDAP")]
		public static readonly StringProperty LDAPMobileNumberField = new StringProperty("LDAPMobileFields", PropertyType.System);

		[Category("LDAP")]
		public static readonly BoolProperty LDAPUseWindowsIdentity = new BoolProperty("LDAPDirectoryWindowsIntegrated", PropertyType.System);

		[Category("LDAP")]
		public static readonly StringProperty LDAPUserName = new StringProperty("LDAPDirectoryUsername", PropertyType.System);

		/// <summary>
		/// Held as an EncryptedStringProperty rather than a StringProperty; how the stored text is
		/// encoded is left to that class.
		/// </summary>
		[Category("LDAP")]
		public static readonly EncryptedStringProperty LDAPPassword = new EncryptedStringProperty("LDAPDirectoryPassword", PropertyType.System);

		/// <summary>
		/// The second argument, LDAP_SCOPE_SUBTREE, is the default handed to EnumProperty. The
		/// stored key is "LDAPSearchLevels", not the field name.
		/// </summary>
		[Category("LDAP")]
		public static readonly EnumProperty<LdapSearchScope> LDAPScope = new EnumProperty<LdapSearchScope>("LDAPSearchLevels", LdapSearchScope.LDAP_SCOPE_SUBTREE, PropertyType.System);

		[Category("LDAP")]
		public static readonly StringProperty LDAPDirectoryDisplayName = new StringProperty("LDAPDirectoryDisplayName", PropertyType.System);

		[Category("LDAP")]
		public static readonly BoolProperty LDAPServerRequiresAuthentication = new BoolProperty("LDAPServerRequiresAuthentication", PropertyType.System);

		/// <summary>
		/// Constructor order here is key, default, type, so 5 is the default, in the minutes the
		/// name states.
		/// </summary>
		[Category("LDAP")]
		public static readonly IntProperty LDAPCacheExpirationMinutes = new IntProperty("SettingsLdapCacheExpirationMinutes", 5, PropertyType.Implementation);

		public static readonly StringProperty SpanishFeatures = new StringProperty("SpanishFeatures", PropertyType.Implementation);

		public static readonly BoolProperty VRIFeatures = new BoolProperty("VRIFeatures", PropertyType.Implementation);

		/// <summary>
		/// The second argument is a default address, in the same key, default, type order.
		/// </summary>
		public static readonly StringProperty InternetDialSetupUrl = new StringProperty("InternetDialSetupUrl", "http://www.tordelor.com/internetdialing", PropertyType.Implementation);

		public static readonly BoolProperty DisplayBothPhoneNumbers = new BoolProperty("DisplayBothPhoneNumbers", PropertyType.Implementation);

		public static readonly IntProperty SavedTextsCount = new IntProperty("SavedTextsCount", PropertyType.Implementation);

		public static readonly BoolProperty IsSharedTextEnabled = new BoolProperty("IsSharedTextEnabled", PropertyType.Implementation);

		public static readonly BoolProperty EnableNativeEncoder = new BoolProperty("EnableNativeEncoder", PropertyType.Implementation);

		public static readonly BoolProperty ShowDataRates = new BoolProperty("ShowDataRates", PropertyType.Implementation);

		public static readonly BoolProperty UseLocalNumberForCallerID = new BoolProperty("UseLocalNumberForCallerID", PropertyType.Implementation);

		/// <summary>
		/// ReadOnly(true) is ComponentModel metadata for editors. It does not stop code from
		/// assigning Value.
		/// </summary>
		[ReadOnly(true)]
		public static readonly EnumProperty<InterfaceMode> UserInterfaceMode = new EnumProperty<InterfaceMode>("UserInterfaceMode", InterfaceMode.Standard, PropertyType.Implementation);

		public static readonly BoolProperty HasSuccessfulLogin = new BoolProperty("HasSuccessfulLogin", PropertyType.Implementation);

		public static readonly BoolProperty VideoMessageEnabled = new BoolProperty("VideoMessageEnabled", PropertyType.System);

		public static readonly BoolProperty PersonalGreetingEnabled = new BoolProperty("PersonalGreetingEnabled", PropertyType.System);

		public static readonly BoolProperty ContactImagesEnabled = new BoolProperty("ContactImagesEnabled", PropertyType.System);

		public static readonly BoolProperty DisplayContactImages = new BoolProperty("DisplayContactImages", PropertyType.System);

		/// <summary>
		/// Internal, unlike its neighbours, so it is reachable only within this assembly.
		/// </summary>
		internal static readonly BoolProperty BlockCallerID = new BoolProperty("BlockCallerId", PropertyType.System);

		public static readonly StringProperty DeviceModel = new StringProperty("DeviceModel", PropertyType.System);

		public static readonly StringProperty InternetSearchZipCode = new StringProperty("InternetSearchZipCode", "99999", PropertyType.Implementation);

		/// <summary>
		/// Passes true as the default. IsInternetSearchEnabled below has no default and uses a
		/// separate key.
		/// </summary>
		public static readonly BoolProperty IsInternetSearchAllowed = new BoolProperty("IsInternetSearchAllowed", true, PropertyType.System);

		public static readonly BoolProperty IsInternetSearchEnabled = new BoolProperty("InternetSearchEnabled", PropertyType.System);

		public static readonly BoolProperty ShowInternetSearchNag = new BoolProperty("ShowInternetSearchNag", PropertyType.Implementation);

		public static readonly BoolProperty ShowInternetSearchErrors = new BoolProperty("ShowInternetSearchErrors", PropertyType.Implementation);

		/// <summary>
		/// The default "1.00.00" is passed to StringProperty. It is separate from the
		/// "gardaLiaVersion" key that UpdateProperties compares.
		/// </summary>
		public static readonly StringProperty SystemVersion = new StringProperty("SystemSoftwareVersion", "1.00.00", PropertyType.System);

		public static readonly StringProperty Theme = new StringProperty("Theme", PropertyType.Implementation);

		public static readonly IntProperty MaxCaptureLines = new IntProperty("SignMailMaxCaptureLines", PropertyType.Implementation);

		public static readonly IntProperty MaxAutoSpeedCaptureLines = new IntProperty("SignMailMaxAutoSpeedCaptureLines", PropertyType.Implementation);

		[Category("Network")]
		public static readonly EnumProperty<AutoSpeed> AutoSpeedSetting = new EnumProperty<AutoSpeed>("AutoSpeedMode", PropertyType.System);

		public static readonly BoolProperty DirectSignMailEnabled = new BoolProperty("DirectSignMailEnabled", PropertyType.Implementation);

		public static readonly StringProperty ServiceOutageServiceUrl = new StringProperty("ServiceOutageServiceUrl", PropertyType.System);

		/// <summary>
		/// Default 5, in minutes as the key states.
		/// </summary>
		public static readonly IntProperty ServiceOutageTimerInterval = new IntProperty("outageTimerIntervalMinutes", 5, PropertyType.Implementation);

		public static readonly BoolProperty CallWaitingEnabled = new BoolProperty("CallWaitingEnabled", PropertyType.System);

		public static readonly BoolProperty AudioRingerEnabled = new BoolProperty("RingerEnabled", PropertyType.Implementation);

		public static readonly BoolProperty MinimizeOnClose = new BoolProperty("MinimizeOnClose", PropertyType.Implementation);

		public static readonly IntProperty ProfileImagePrivacyLevel = new IntProperty("ProfileImagePrivacyLevel", PropertyType.System);

		/// <summary>
		/// EnableAudio and AudioPrivacy are built on the same "AudioPrivate" key, so a write
		/// through either one changes what the other reads.
		/// </summary>
		public static readonly NegatedBoolProperty EnableAudio = new NegatedBoolProperty("AudioPrivate", PropertyType.System);

		public static readonly BoolProperty AudioPrivacy = new BoolProperty("AudioPrivate", PropertyType.System);

		public static readonly BoolProperty VideoPrivacy = new BoolProperty("VideoPrivate", PropertyType.System);

		[Category("Network")]
		public static readonly StringProperty TurnServer = new StringProperty("cmTurnServer", PropertyType.System);

		/// <summary>
		/// Argument order differs here: the type comes before the default true, unlike the key,
		/// default, type order used elsewhere.
		/// </summary>
		public static readonly BoolProperty ShowLowDiskSpaceWarning = new BoolProperty("ShowLowDiskSpaceWarning", PropertyType.Implementation, true);

		/// <summary>
		/// Default 500, in the megabytes the name states.
		/// </summary>
		public static readonly IntProperty MinimumDiskSpaceMB = new IntProperty("MinimumDiskSpaceMB", 500, PropertyType.Implementation);

		/// <summary>
		/// The default 1970-01-01 00:00:01 is one second after the epoch, so DateTimeProperty
		/// stores it as 1 when seeded. The next property uses the same default.
		/// </summary>
		public static readonly DateTimeProperty LastSignMailViewTime = new DateTimeProperty("LastSignMailViewTime", PropertyType.Implementation, new DateTime(1970, 1, 1, 0, 0, 1));

		public static readonly DateTimeProperty LastChannelMessageViewTime = new DateTimeProperty("LastChannelMessageViewTime", PropertyType.Implementation, new DateTime(1970, 1, 1, 0, 0, 1));

		public static readonly StringProperty PhoneUserID = new StringProperty("PhoneUserIDv2", PropertyType.System);

		/// <summary>
		/// The default value is fully qualified because, inside this class, the bare name
		/// SecureCallMode binds to this field rather than to the enum.
		/// </summary>
		public static readonly EnumProperty<SecureCallMode> SecureCallMode = new EnumProperty<SecureCallMode>("SecureCallMode", gardaLia.Engine.SecureCallMode.SecoreRegistered, PropertyType.System);

		/// <summary>
		/// Text is the default. OnGreetingPreferencePropertyChanged reads this property to raise
		/// GreetingPreferenceChanged.
		/// </summary>
		public static readonly EnumProperty<SignMailGreetingType> GreetingPreference = new EnumProperty<SignMailGreetingType>("GreetingPreference", SignMailGreetingType.Text, PropertyType.System);

		public static readonly BoolProperty BlockUpdates = new BoolProperty("BlockUpdates", PropertyType.System);

		/// <summary>
		/// Qualified for the same reason as SecureCallMode. The Previous property below starts at
		/// the same Campus default.
		/// </summary>
		public static readonly EnumProperty<DeviceLocationType> DeviceLocationType = new EnumProperty<DeviceLocationType>("DeviceLocationType", gardaLia.Engine.DeviceLocationType.Campus, PropertyType.Implementation);

		public static readonly EnumProperty<DeviceLocationType> DeviceLocationTypePrevious = new EnumProperty<DeviceLocationType>("DeviceLocationTypePrevious", gardaLia.Engine.DeviceLocationType.Campus, PropertyType.Implementation);

		public static readonly StringProperty CustomerInformationURI = new StringProperty("CustomerInformationURI", PropertyType.System);

		/// <summary>
		/// Backing delegates for the static events below. Add and remove combine into them, and
		/// each raise_ method reads them once.
		/// </summary>
		private static Action _initializedEvent;

		private static Action _versionChangedEvent;

		private static Action<int> _ringsBeforeGreetingChangedEvent;

		private static Action<SignMailGreetingType> _greetingPreferenceChangedEvent;

		private static Action<SipNatTraversal> _natTraversalChangedEvent;

		/// <summary>
		/// Backs IsDebugMode, which Logger checks before every trace write.
		/// </summary>
		private static bool _isDebugMode;

		/// <summary>
		/// Read by OnRingsBeforeGreetingPropertyChanged; NatTraversal below is read by
		/// OnNatTraversalPropertyChanged.
		/// </summary>
		private static readonly IntProperty RingsBeforeGreeting;

		private static readonly EnumProperty<SipNatTraversal> NatTraversal;

		/// <summary>
		/// Start-up upgrade pass. It seeds the speed defaults, runs the DisplayBothPhoneNumbers
		/// conversion, and raises VersionChanged only when the stored "gardaLiaVersion" differs
		/// from softwareVersion. User settings are removed at the end of every run.
		/// </summary>
		private static unsafe void UpdateProperties(Version softwareVersion)
		{
			Version value = null;
			Module1.dae();
			// Version.TryParse replaces this object. On success it becomes the parsed version; on
			// failure, such as the empty default "", it becomes null.
			value = new Version();
			Version.TryParse(GetPropertyString("gardaLiaVersion", ""), out value);
			MaxSendSpeed.SendDefaultToCore();
			MaxReceiveSpeed.SendDefaultToCore();
			DisplayBothPhoneNumbers.RunConversion();
			// Set on every run, before the version check, so the default is true whether or not
			// the version changed.
			DisplayContactImages.DefaultValue = true;
			// Version's != compares component values, and null differs from any non-null version,
			// so a missing or unparsable stored version raises VersionChanged. For example, a
			// stored "1.2" against 1.2.0 differs, because the unset build component is -1, not 0.
			if (softwareVersion != value)
			{
				// The new version is stored before the event fires, so handlers that read
				// "gardaLiaVersion" see the current value.
				SetPropertyValue("gardaLiaVersion", softwareVersion.ToString());
				raise_VersionChanged();
			}
			RemoveUserSettings();
		}

		/// <summary>
		/// Reports the initialized flag. MarshalAs(U1) only affects how the bool is marshaled for
		/// native callers.
		/// </summary>
		public static bool IsInitialized
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return initialized;
			}
		}

		public static unsafe void FlushProperties()
		{
			Module1.dbj(Module1.dae());
		}

		public static event Action Initialized
		{
			// Synchronized on a static accessor locks on the PropertyManager type, so adds and
			// removes from different threads are serialized. Every static event below uses the
			// same pattern.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_initializedEvent = (Action)System.Delegate.Combine(_initializedEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_initializedEvent = (Action)System.Delegate.Remove(_initializedEvent, value);
			}
		}

		[SpecialName]
		protected static void raise_Initialized()
		{
			// Copying the delegate first keeps a handler removed on another thread from turning
			// the field null between the check and the call.
			Action initialized = _initializedEvent;
			if (initialized != null)
			{
				initialized();
			}
		}

		/// <summary>
		/// Stores true as 1 and false as 0 through the int overload.
		/// </summary>
		public static int SetPropertyValue(string propertyName, [MarshalAs(UnmanagedType.U1)] bool value)
		{
			int value2 = value ? 1 : 0;
			return SetPropertyValue(propertyName, value2);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetPropertyBool(string PropertyName, [MarshalAs(UnmanagedType.U1)] bool DefaultValue)
		{
			int value = DefaultValue ? 1 : 0;
			int propertyInt = GetPropertyInt(PropertyName, value);
			// Only exactly 1 reads as true, so a stored 2 or -1 returns false. The default is
			// passed to GetPropertyInt as 1 or 0.
			if (propertyInt != 1)
			{
				return false;
			}
			return true;
		}

		public static bool IsDebugMode
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _isDebugMode;
			}
			// The setter is private, so only PropertyManager can switch debug tracing on or off.
			[param: MarshalAs(UnmanagedType.U1)]
			private set
			{
				_isDebugMode = value;
			}
		}

		public static event Action VersionChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_versionChangedEvent = (Action)System.Delegate.Combine(_versionChangedEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_versionChangedEvent = (Action)System.Delegate.Remove(_versionChangedEvent, value);
			}
		}

		[SpecialName]
		protected static void raise_VersionChanged()
		{
			Action versionChanged = _versionChangedEvent;
			if (versionChanged != null)
			{
				versionChanged();
			}
		}

		/// <summary>
		/// Raised with the value read from RingsBeforeGreeting each time
		/// OnRingsBeforeGreetingPropertyChanged runs.
		/// </summary>
		public static event Action<int> RingsBeforeGreetingChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_ringsBeforeGreetingChangedEvent = (Action<int>)System.Delegate.Combine(_ringsBeforeGreetingChangedEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_ringsBeforeGreetingChangedEvent = (Action<int>)System.Delegate.Remove(_ringsBeforeGreetingChangedEvent, value);
			}
		}

		/// <summary>
		/// Protected static, so only this class and its subclasses can fire the event directly.
		/// </summary>
		[SpecialName]
		protected static void raise_RingsBeforeGreetingChanged(int value0)
		{
			Action<int> ringsBeforeGreetingChanged = _ringsBeforeGreetingChangedEvent;
			if (ringsBeforeGreetingChanged != null)
			{
				ringsBeforeGreetingChanged(value0);
			}
		}

		/// <summary>
		/// Raised with the current GreetingPreference value by OnGreetingPreferencePropertyChanged.
		/// </summary>
		public static event Action<SignMailGreetingType> GreetingPreferenceChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_greetingPreferenceChangedEvent = (Action<SignMailGreetingType>)System.Delegate.Combine(_greetingPreferenceChangedEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_greetingPreferenceChangedEvent = (Action<SignMailGreetingType>)System.Delegate.Remove(_greetingPreferenceChangedEvent, value);
			}
		}

		[SpecialName]
		protected static void raise_GreetingPreferenceChanged(SignMailGreetingType value0)
		{
			Action<SignMailGreetingType> greetingPreferenceChanged = _greetingPreferenceChangedEvent;
			if (greetingPreferenceChanged != null)
			{
				greetingPreferenceChanged(value0);
			}
		}

		public static event Action<SipNatTraversal> NatTraversalChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_natTraversalChangedEvent = (Action<SipNatTraversal>)System.Delegate.Combine(_natTraversalChangedEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_natTraversalChangedEvent = (Action<SipNatTraversal>)System.Delegate.Remove(_natTraversalChangedEvent, value);
			}
		}

		[SpecialName]
		protected static void raise_NatTraversalChanged(SipNatTraversal value0)
		{
			Action<SipNatTraversal> natTraversalChanged = _natTraversalChangedEvent;
			if (natTraversalChanged != null)
			{
				natTraversalChanged(value0);
			}
		}

		/// <summary>
		/// Ignores sender and e and rereads the property, so subscribers get the stored value at
		/// the time of the call rather than anything carried in the event arguments. With no
		/// subscribers, ?. skips the call.
		/// </summary>
		private static void OnRingsBeforeGreetingPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			int ringsBeforeGreeting = RingsBeforeGreeting.Value;
			_ringsBeforeGreetingChangedEvent?.Invoke(ringsBeforeGreeting);
		}

		private static void OnGreetingPreferencePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			SignMailGreetingType greetingPreference = GreetingPreference.Value;
			_greetingPreferenceChangedEvent?.Invoke(greetingPreference);
		}

		/// <summary>
		/// Same pattern for NAT traversal: the current NatTraversal value is read and passed to any
		/// subscribers.
		/// </summary>
		private static void OnNatTraversalPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			SipNatTraversal natTraversal = NatTraversal.Value;
			_natTraversalChangedEvent?.Invoke(natTraversal);
		}
	}
}
