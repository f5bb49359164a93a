/// <summary>
/// Named string keys for stored settings, gathered so callers can look a setting up by a constant
/// instead of a literal. Each constant is only a key and carries no value, default or type. Several
/// keys are the same strings that PropertyManager passes to its property objects, such as
/// "cmCallMaxSendSpeed" and "AutoSpeedMode", so both name the same stored entry.
/// </summary>
public class CoreSettings
{
	public const string CallTransferEnabled = "CallTransferEnabled";

	public const string ContactImagesEnabled = "ContactImagesEnabled";

	public const string DisplayContactImages = "DisplayContactImages";

	public const string ProfileImagePrivacyLevel = "ProfileImagePrivacyLevel";

	public const string DTMFEnabled = "DTMFEnabled";

	public const string PersonalGreetingEnabled = "PersonalGreetingEnabled";

	public const string RealTimeTextEnabled = "RealTimeTextEnabled";

	/// <summary>
	/// The key string has a "cm" prefix that the constant name lacks. Lookups use the string, so
	/// renaming the constant alone changes nothing in storage.
	/// </summary>
	public const string SignMailEnabled = "cmSignMailEnabled";

	public const string VideoMessageEnabled = "VideoMessageEnabled";

	public const string GreetingText = "GreetingText";

	public const string GreetingPreference = "GreetingPreference";

	public const string PersonalGreetingType = "PersonalGreetingType";

	public const string VCOPreference = "VCOPreference";

	public const string VCOActive = "VCOActive";

	public const string IsInMyPhoneGroup = "IsInMyPhoneGroup";

	public const string LastCIRCallTime = "LastCIRCallTime";

	public const string MaxSendSpeed = "cmCallMaxSendSpeed";

	public const string MaxReceiveSpeed = "cmCallMaxRecvSpeed";

	public const string CallWaitingEnabled = "CallWaitingEnabled";

	public const string IsDebugMode = "IsDebugMode";

	public const string RelayLanguagePreference = "RelayLanguagePreference";

	public const string SpanishFeatures = "SpanishFeatures";

	public const string VRIFeatures = "VRIFeatures";

	public const string GroupVideoChatEnabled = "GroupVideoChatEnabled";

	/// <summary>
	/// The key is "ContactFavoriteEnabled", not the constant's name.
	/// PropertyManager.IsFavoritesEnabled is built on the same key.
	/// </summary>
	public const string FavoritesEnabled = "ContactFavoriteEnabled";

	/// <summary>
	/// The key spells "Id" in lower case, unlike the constant name.
	/// </summary>
	public const string BlockCallerIDEnabled = "BlockCallerIdEnabled";

	public const string LDAPEnabled = "LDAPDirectoryEnabled";

	public const string BlockAnonymousCalls = "BlockAnonymousCalls";

	public const string BlockCallerID = "BlockCallerId";

	public const string DeviceModelKey = "DeviceModel";

	public const string InternetSearchEnabled = "InternetSearchEnabled";

	public const string AutoSpeedEnabled = "AutoSpeedEnabled";

	public const string AutoSpeedMinStartSpeed = "AutoSpeedMinStartSpeed";

	public const string AutoSpeedMode = "AutoSpeedMode";

	public const string FIREnabled = "FIRKeyframeRequestsEnabled";

	public const string PLIEnabled = "PLIFeedbackEnabled";

	public const string TMMBREnabled = "TMMBRFeedbackEnabled";
}
