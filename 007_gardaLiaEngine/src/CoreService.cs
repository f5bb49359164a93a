/*
 * Holds the static state of the signed-in user session, such as login flag, phone number, PIN,
 * account info, authorization and a snapshot of ring group local numbers, and exposes a hub of
 * static events that the rest of the engine raises to notify subscribers. Each raise_ helper reads
 * its event into a local once and invokes it only when someone is subscribed. A successful login
 * runs HandleLoginSuccessful and then LoggedInSet, which raises UserLoggedIn. A failed login runs
 * HandleLoginFailed and then LoggedOutSet, which wipes the session state and raises UserLoggedOut.
 * HandleRingGroupInfoChanged compares the stored number snapshot with a fresh one to report added
 * and removed ring group members. Defining DEBUG here keeps the Debug.Assert call in
 * UpdatePinInApp active in every build configuration.
 */
#define DEBUG
using gardaLia.Devices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace gardaLia.Engine
{
	public unsafe partial class CoreService
	{
		public static event ImageUpload ImageURLUploadGet;
		/// <summary>
		/// Reading the event into a local before the null check means a handler removed on another
		/// thread between the check and the call cannot turn the call into a null invocation.
		/// Delegates are immutable, so the local keeps the list as it was when read. Every raise_
		/// helper below uses this same pattern.
		/// </summary>
		protected static void raise_ImageURLUploadGet(uint value0, string value1, string value2, string value3)
		{
			ImageUpload imageUpload = CoreService.ImageURLUploadGet;
			if (imageUpload != null)
			{
				imageUpload(value0, value1, value2, value3);
			}
		}
		public static event ImageDownload ImageURLDownloadGet;
		protected static void raise_ImageURLDownloadGet(uint value0, string value1, string value2, string value3, string value4, string value5)
		{
			ImageDownload imageDownload = CoreService.ImageURLDownloadGet;
			if (imageDownload != null)
			{
				imageDownload(value0, value1, value2, value3, value4, value5);
			}
		}
		public static event CountEvent CallListCountReceived;
		protected static void raise_CallListCountReceived(int value0)
		{
			CountEvent countEvent = CoreService.CallListCountReceived;
			if (countEvent != null)
			{
				countEvent(value0);
			}
		}
		/// <summary>
		/// This event can also be raised from outside the class through the public
		/// RaiseCallListReceived, because raise_CallListReceived is protected.
		/// </summary>
		public static event CallListEvent CallListReceived;
		protected static void raise_CallListReceived(CallList value0)
		{
			CallListEvent callListEvent = CoreService.CallListReceived;
			if (callListEvent != null)
			{
				callListEvent(value0);
			}
		}
		public static event CallListEvent CallListItemReceived;
		protected static void raise_CallListItemReceived(CallList value0)
		{
			CallListEvent callListEvent = CoreService.CallListItemReceived;
			if (callListEvent != null)
			{
				callListEvent(value0);
			}
		}
		public static event CallListEvent CallListItemAdded;
		protected static void raise_CallListItemAdded(CallList value0)
		{
			CallListEvent callListEvent = CoreService.CallListItemAdded;
			if (callListEvent != null)
			{
				callListEvent(value0);
			}
		}
		public static event CallListEvent CallListItemEdited;
		protected static void raise_CallListItemEdited(CallList value0)
		{
			CallListEvent callListEvent = CoreService.CallListItemEdited;
			if (callListEvent != null)
			{
				callListEvent(value0);
			}
		}
		public static event Action<string> ContactItemChanged;
		protected static void raise_ContactItemChanged(string value0)
		{
			Action<string> action = CoreService.ContactItemChanged;
			if (action != null)
			{
				action(value0);
			}
		}
		public static event Action<int> ContactListImportComplete;
		protected static void raise_ContactListImportComplete(int value0)
		{
			Action<int> action = CoreService.ContactListImportComplete;
			if (action != null)
			{
				action(value0);
			}
		}
		public static event Action<string> ContactItemAdd;
		protected static void raise_ContactItemAdd(string value0)
		{
			Action<string> action = CoreService.ContactItemAdd;
			if (action != null)
			{
				action(value0);
			}
		}
		public static event Action<string> ContactItemRemove;
		protected static void raise_ContactItemRemove(string value0)
		{
			Action<string> action = CoreService.ContactItemRemove;
			if (action != null)
			{
				action(value0);
			}
		}
		/// <summary>
		/// GetCallList raises this for contact lists in NoIntMode and HearingMode.
		/// HandleContactItemError also raises it after ContactItemError, so listeners refresh after
		/// a failure as well.
		/// </summary>
		public static event Action ContactItemsChanged;
		protected static void raise_ContactItemsChanged()
		{
			Action action = CoreService.ContactItemsChanged;
			if (action != null)
			{
				action();
			}
		}
		public static event Action<MessageViewerStates> MessageFilePlayStateNotify;
		protected static void raise_MessageFilePlayStateNotify(MessageViewerStates value0)
		{
			Action<MessageViewerStates> action = CoreService.MessageFilePlayStateNotify;
			if (action != null)
			{
				action(value0);
			}
		}
		public static event Action<string> ContactItemError;
		protected static void raise_ContactItemError(string value0)
		{
			Action<string> action = CoreService.ContactItemError;
			if (action != null)
			{
				action(value0);
			}
		}
		/// <summary>
		/// The argument is an item id when raised through RaiseBlockedItemsChanged. GetCallList
		/// passes string.Empty instead of an id.
		/// </summary>
		public static event BlockedListEvent BlockedItemsChanged;
		protected static void raise_BlockedItemsChanged(string value0)
		{
			BlockedListEvent blockedListEvent = CoreService.BlockedItemsChanged;
			if (blockedListEvent != null)
			{
				blockedListEvent(value0);
			}
		}
		public static event Action<string> VideoMessagesChanged;
		protected static void raise_VideoMessagesChanged(string value0)
		{
			Action<string> action = CoreService.VideoMessagesChanged;
			if (action != null)
			{
				action(value0);
			}
		}
		public static event MessageEvent OnMessage;
		protected static void raise_OnMessage(string value0)
		{
			MessageEvent messageEvent = CoreService.OnMessage;
			if (messageEvent != null)
			{
				messageEvent(value0);
			}
		}
		/// <summary>
		/// HandleLoginFailed raises this after the session has been cleared, so handlers see
		/// LoggedIn as false and null PhoneNumber and Pin.
		/// </summary>
		public static event Action<LoginFailureReason> LoginFailed;
		protected static void raise_LoginFailed(LoginFailureReason value0)
		{
			Action<LoginFailureReason> action = CoreService.LoginFailed;
			if (action != null)
			{
				action(value0);
			}
		}
		/// <summary>
		/// LoggedOutSet raises this on every call, including when the user was already marked as
		/// logged out.
		/// </summary>
		public static event Action<UserLoggedOutReason> UserLoggedOut;
		protected static void raise_UserLoggedOut(UserLoggedOutReason value0)
		{
			Action<UserLoggedOutReason> action = CoreService.UserLoggedOut;
			if (action != null)
			{
				action(value0);
			}
		}
		public static event CoreServiceEvent UserLoginCheckSuccessful;
		protected static void raise_UserLoginCheckSuccessful()
		{
			CoreServiceEvent coreServiceEvent = CoreService.UserLoginCheckSuccessful;
			if (coreServiceEvent != null)
			{
				coreServiceEvent();
			}
		}
		public static event CoreServiceEvent UserLoginCheckFailed;
		protected static void raise_UserLoginCheckFailed()
		{
			CoreServiceEvent coreServiceEvent = CoreService.UserLoginCheckFailed;
			if (coreServiceEvent != null)
			{
				coreServiceEvent();
			}
		}
		public static event CannotDetermineWhichLoginEvent CannotDetermineWhichLogin;
		protected static void raise_CannotDetermineWhichLogin(System.Collections.Generic.List<RingGroupInfo> value0)
		{
			CannotDetermineWhichLoginEvent cannotDetermineWhichLoginEvent = CoreService.CannotDetermineWhichLogin;
			if (cannotDetermineWhichLoginEvent != null)
			{
				cannotDetermineWhichLoginEvent(value0);
			}
		}
		public static event UserAccountInfoEvent UserAccountInfoReceived;
		protected static void raise_UserAccountInfoReceived(UserAccountInfo value0)
		{
			UserAccountInfoEvent userAccountInfoEvent = CoreService.UserAccountInfoReceived;
			if (userAccountInfoEvent != null)
			{
				userAccountInfoEvent(value0);
			}
		}
		public static event AgreementStatusEvent AgreementStatusReceived;
		protected static void raise_AgreementStatusReceived(System.Collections.Generic.List<AgreementInfo> value0)
		{
			AgreementStatusEvent agreementStatusEvent = CoreService.AgreementStatusReceived;
			if (agreementStatusEvent != null)
			{
				agreementStatusEvent(value0);
			}
		}
		public static event AgreementEvent AgreementReceived;
		protected static void raise_AgreementReceived(string value0, string value1)
		{
			AgreementEvent agreementEvent = CoreService.AgreementReceived;
			if (agreementEvent != null)
			{
				agreementEvent(value0, value1);
			}
		}
		public static event AgreementStatusSetEvent AgreementStatusSetResult;
		/// <summary>
		/// MarshalAs(U1) describes the bool as one byte only when it crosses a native boundary.
		/// Managed callers pass an ordinary bool.
		/// </summary>
		protected static void raise_AgreementStatusSetResult([MarshalAs(UnmanagedType.U1)] bool value0)
		{
			AgreementStatusSetEvent agreementStatusSetEvent = CoreService.AgreementStatusSetResult;
			if (agreementStatusSetEvent != null)
			{
				agreementStatusSetEvent(value0);
			}
		}
		public static event EmergencyAddressEvent EmergencyAddressReceived;
		protected static void raise_EmergencyAddressReceived(EmergencyAddress value0)
		{
			EmergencyAddressEvent emergencyAddressEvent = CoreService.EmergencyAddressReceived;
			if (emergencyAddressEvent != null)
			{
				emergencyAddressEvent(value0);
			}
		}
		public static event ProvisionStatusEvent EmergencyAddressProvisionStatusReceived;
		protected static void raise_EmergencyAddressProvisionStatusReceived(EmergencyAddressProvisionStatus value0)
		{
			ProvisionStatusEvent provisionStatusEvent = CoreService.EmergencyAddressProvisionStatusReceived;
			if (provisionStatusEvent != null)
			{
				provisionStatusEvent(value0);
			}
		}
		public static event SettingEvent ReceivedUserSetting;
		protected static void raise_ReceivedUserSetting(string value0, string value1)
		{
			SettingEvent settingEvent = CoreService.ReceivedUserSetting;
			if (settingEvent != null)
			{
				settingEvent(value0, value1);
			}
		}
		public static event CoreServiceEvent ReceivedAllUserSettings;
		protected static void raise_ReceivedAllUserSettings()
		{
			CoreServiceEvent coreServiceEvent = CoreService.ReceivedAllUserSettings;
			if (coreServiceEvent != null)
			{
				coreServiceEvent();
			}
		}
		public static event SettingEvent ReceivedDefaultUserSetting;
		protected static void raise_ReceivedDefaultUserSetting(string value0, string value1)
		{
			SettingEvent settingEvent = CoreService.ReceivedDefaultUserSetting;
			if (settingEvent != null)
			{
				settingEvent(value0, value1);
			}
		}
		public static event SettingEvent ReceivedPhoneSetting;
		protected static void raise_ReceivedPhoneSetting(string value0, string value1)
		{
			SettingEvent settingEvent = CoreService.ReceivedPhoneSetting;
			if (settingEvent != null)
			{
				settingEvent(value0, value1);
			}
		}
		public static event ApplicationUpdateEvent ReceivedApplicationUpdateInfo;
		protected static void raise_ReceivedApplicationUpdateInfo(ApplicationUpdate value0)
		{
			ApplicationUpdateEvent applicationUpdateEvent = CoreService.ReceivedApplicationUpdateInfo;
			if (applicationUpdateEvent != null)
			{
				applicationUpdateEvent(value0);
			}
		}
		public static event RingGroupResponseEvent ReceivedRingGroupResponse;
		protected static void raise_ReceivedRingGroupResponse(CoreResponseEnum value0, [MarshalAs(UnmanagedType.U1)] bool value1, object value2, CoreErrorEnum value3)
		{
			RingGroupResponseEvent ringGroupResponseEvent = CoreService.ReceivedRingGroupResponse;
			if (ringGroupResponseEvent != null)
			{
				ringGroupResponseEvent(value0, value1, value2, value3);
			}
		}
		public static event RingGroupCreatedEvent RingGroupCreated;
		protected static void raise_RingGroupCreated()
		{
			RingGroupCreatedEvent ringGroupCreatedEvent = CoreService.RingGroupCreated;
			if (ringGroupCreatedEvent != null)
			{
				ringGroupCreatedEvent();
			}
		}
		public static event RingGroupCreateErrorEvent RingGroupCreateError;
		protected static void raise_RingGroupCreateError(uint value0)
		{
			RingGroupCreateErrorEvent ringGroupCreateErrorEvent = CoreService.RingGroupCreateError;
			if (ringGroupCreateErrorEvent != null)
			{
				ringGroupCreateErrorEvent(value0);
			}
		}
		public static event RingGroupCredentialsUpdateErrorEvent RingGroupCredentialsUpdateError;
		protected static void raise_RingGroupCredentialsUpdateError(uint value0)
		{
			RingGroupCredentialsUpdateErrorEvent ringGroupCredentialsUpdateErrorEvent = CoreService.RingGroupCredentialsUpdateError;
			if (ringGroupCredentialsUpdateErrorEvent != null)
			{
				ringGroupCredentialsUpdateErrorEvent(value0);
			}
		}
		public static event RingGroupCredentialsValidatedEvent RingGroupCredentialsValidated;
		protected static void raise_RingGroupCredentialsValidated()
		{
			RingGroupCredentialsValidatedEvent ringGroupCredentialsValidatedEvent = CoreService.RingGroupCredentialsValidated;
			if (ringGroupCredentialsValidatedEvent != null)
			{
				ringGroupCredentialsValidatedEvent();
			}
		}
		public static event RingGroupCredentialsValidateErrorEvent RingGroupCredentialsValidateError;
		protected static void raise_RingGroupCredentialsValidateError(uint value0)
		{
			RingGroupCredentialsValidateErrorEvent ringGroupCredentialsValidateErrorEvent = CoreService.RingGroupCredentialsValidateError;
			if (ringGroupCredentialsValidateErrorEvent != null)
			{
				ringGroupCredentialsValidateErrorEvent(value0);
			}
		}
		public static event RingGroupInviteAcceptedEvent RingGroupInviteAccepted;
		protected static void raise_RingGroupInviteAccepted()
		{
			RingGroupInviteAcceptedEvent ringGroupInviteAcceptedEvent = CoreService.RingGroupInviteAccepted;
			if (ringGroupInviteAcceptedEvent != null)
			{
				ringGroupInviteAcceptedEvent();
			}
		}
		public static event RingGroupInviteAcceptErrorEvent RingGroupInviteAcceptError;
		protected static void raise_RingGroupInviteAcceptError(uint value0)
		{
			RingGroupInviteAcceptErrorEvent ringGroupInviteAcceptErrorEvent = CoreService.RingGroupInviteAcceptError;
			if (ringGroupInviteAcceptErrorEvent != null)
			{
				ringGroupInviteAcceptErrorEvent(value0);
			}
		}
		public static event RingGroupPasswordSetEvent RingGroupPasswordSetSuccess;
		protected static void raise_RingGroupPasswordSetSuccess()
		{
			RingGroupPasswordSetEvent ringGroupPasswordSetEvent = CoreService.RingGroupPasswordSetSuccess;
			if (ringGroupPasswordSetEvent != null)
			{
				ringGroupPasswordSetEvent();
			}
		}
		public static event RingGroupPasswordSetErrorEvent RingGroupPasswordSetError;
		protected static void raise_RingGroupPasswordSetError(uint value0)
		{
			RingGroupPasswordSetErrorEvent ringGroupPasswordSetErrorEvent = CoreService.RingGroupPasswordSetError;
			if (ringGroupPasswordSetErrorEvent != null)
			{
				ringGroupPasswordSetErrorEvent(value0);
			}
		}
		public static event RingGroupInviteInfoReceivedEvent RingGroupInviteInfoReceived;
		protected static void raise_RingGroupInviteInfoReceived(RingGroupInviteInfo value0)
		{
			RingGroupInviteInfoReceivedEvent ringGroupInviteInfoReceivedEvent = CoreService.RingGroupInviteInfoReceived;
			if (ringGroupInviteInfoReceivedEvent != null)
			{
				ringGroupInviteInfoReceivedEvent(value0);
			}
		}
		public static event RingGroupRemovedEvent RingGroupRemoved;
		protected static void raise_RingGroupRemoved()
		{
			RingGroupRemovedEvent ringGroupRemovedEvent = CoreService.RingGroupRemoved;
			if (ringGroupRemovedEvent != null)
			{
				ringGroupRemovedEvent();
			}
		}
		/// <summary>
		/// HandleRingGroupInfoChanged raises this only while userAccountInfo is non-null, passing
		/// that object together with a fresh list from RingGroupItemsGetAll.
		/// </summary>
		public static event RingGroupInfoChangedEvent RingGroupInfoChanged;
		protected static void raise_RingGroupInfoChanged(UserAccountInfo value0, System.Collections.Generic.List<RingGroupInfo> value1)
		{
			RingGroupInfoChangedEvent ringGroupInfoChangedEvent = CoreService.RingGroupInfoChanged;
			if (ringGroupInfoChangedEvent != null)
			{
				ringGroupInfoChangedEvent(value0, value1);
			}
		}
		public static event RingGroupModeChangedEvent RingGroupModeChanged;
		protected static void raise_RingGroupModeChanged(RingGroupDisplayMode value0)
		{
			RingGroupModeChangedEvent ringGroupModeChangedEvent = CoreService.RingGroupModeChanged;
			if (ringGroupModeChangedEvent != null)
			{
				ringGroupModeChangedEvent(value0);
			}
		}
		public static event RingGroupItemAddedEvent RingGroupItemAdded;
		protected static void raise_RingGroupItemAdded(string value0)
		{
			RingGroupItemAddedEvent ringGroupItemAddedEvent = CoreService.RingGroupItemAdded;
			if (ringGroupItemAddedEvent != null)
			{
				ringGroupItemAddedEvent(value0);
			}
		}
		public static event RingGroupItemEditedEvent RingGroupItemEdited;
		protected static void raise_RingGroupItemEdited(string value0)
		{
			RingGroupItemEditedEvent ringGroupItemEditedEvent = CoreService.RingGroupItemEdited;
			if (ringGroupItemEditedEvent != null)
			{
				ringGroupItemEditedEvent(value0);
			}
		}
		public static event RingGroupItemDeletedEvent RingGroupItemDeleted;
		protected static void raise_RingGroupItemDeleted(string value0)
		{
			RingGroupItemDeletedEvent ringGroupItemDeletedEvent = CoreService.RingGroupItemDeleted;
			if (ringGroupItemDeletedEvent != null)
			{
				ringGroupItemDeletedEvent(value0);
			}
		}
		public static event RingGroupItemAddErrorEvent RingGroupItemAddError;
		protected static void raise_RingGroupItemAddError(uint value0)
		{
			RingGroupItemAddErrorEvent ringGroupItemAddErrorEvent = CoreService.RingGroupItemAddError;
			if (ringGroupItemAddErrorEvent != null)
			{
				ringGroupItemAddErrorEvent(value0);
			}
		}
		public static event RingGroupItemEditErrorEvent RingGroupItemEditError;
		protected static void raise_RingGroupItemEditError(uint value0)
		{
			RingGroupItemEditErrorEvent ringGroupItemEditErrorEvent = CoreService.RingGroupItemEditError;
			if (ringGroupItemEditErrorEvent != null)
			{
				ringGroupItemEditErrorEvent(value0);
			}
		}
		public static event RingGroupItemDeleteErrorEvent RingGroupItemDeleteError;
		protected static void raise_RingGroupItemDeleteError(uint value0)
		{
			RingGroupItemDeleteErrorEvent ringGroupItemDeleteErrorEvent = CoreService.RingGroupItemDeleteError;
			if (ringGroupItemDeleteErrorEvent != null)
			{
				ringGroupItemDeleteErrorEvent(value0);
			}
		}
		/// <summary>
		/// HandleRingGroupInfoChanged passes the added numbers first and the removed numbers
		/// second, and raises the event only when at least one list is non-empty.
		/// </summary>
		public static event RingGroupMembersChangedEvent RingGroupMembersChanged;
		protected static void raise_RingGroupMembersChanged(System.Collections.Generic.List<string> value0, System.Collections.Generic.List<string> value1)
		{
			RingGroupMembersChangedEvent ringGroupMembersChangedEvent = CoreService.RingGroupMembersChanged;
			if (ringGroupMembersChangedEvent != null)
			{
				ringGroupMembersChangedEvent(value0, value1);
			}
		}
		public static event Action InitialInterfaceModeReceived;
		protected static void raise_InitialInterfaceModeReceived()
		{
			Action action = CoreService.InitialInterfaceModeReceived;
			if (action != null)
			{
				action();
			}
		}
		public static event Action OfflineModeSaveError;
		protected static void raise_OfflineModeSaveError()
		{
			Action action = CoreService.OfflineModeSaveError;
			if (action != null)
			{
				action();
			}
		}
		/// <summary>
		/// LoggedInSet raises this only when m_loggedIn flips from false to true, so it fires once
		/// per login even if LoggedInSet is called again.
		/// </summary>
		public static event Action UserLoggedIn;
		protected static void raise_UserLoggedIn()
		{
			Action action = CoreService.UserLoggedIn;
			if (action != null)
			{
				action();
			}
		}
		internal static event Action UserLoggingOut;
		/// <summary>
		/// private protected limits raising this event to CoreService and derived types in the same
		/// assembly, while the internal event lets any code in the assembly subscribe.
		/// </summary>
		private protected static void raise_UserLoggingOut()
		{
			Action action = CoreService.UserLoggingOut;
			if (action != null)
			{
				action();
			}
		}
		private static uint _allUserSettingsRequestId = 0u;
		/// <summary>
		/// Being public, this field can be written directly without raising UserLoggedIn or
		/// UserLoggedOut. LoggedInSet and LoggedOutSet are the paths that pair the change with its
		/// event, and both read this flag to detect repeated transitions.
		/// </summary>
		public static bool m_loggedIn = false;
		/// <summary>
		/// A parameterless Version is 0.0 until something assigns a real value.
		/// </summary>
		public static Version CoreVersion = new Version();
		/// <summary>
		/// These strings start empty rather than null. HandleLoginFailed sets phoneNumber and
		/// accountPin to null, so PhoneNumber and Pin can return null after a failed login.
		/// </summary>
		private static string publicIpAddress = "";
		private static string name = "";
		private static string phoneNumber = "";
		private static string accountPin = "";
		/// <summary>
		/// Each wrapper is created once and held in a static field, so it stays reachable for the
		/// life of the process. A delegate handed to native code has to stay reachable for as long
		/// as that code may call it.
		/// </summary>
		private static ClientAuthenticateResultDelegate clientAuthenticationCallbackWrapper = new ClientAuthenticateResultDelegate(CoreService.clientAuthenticateHandle);
		private static UserAccountInfoDelegate userAccountInfoCallbackWrapper = new UserAccountInfoDelegate(CoreService.userAccountInfoReceivedHandle);
		private static EmergencyAddressDelegate emergencyAddressCallbackWrapper = new EmergencyAddressDelegate(CoreService.emergencyAddressReceivedHandle);
		private static EmergencyAddressStatusDelegate emergencyAddressStatusWrapper = new EmergencyAddressStatusDelegate(CoreService.emergencyAddressStatusReceivedHandle);
		private static EmergencyAddress emergencyAddressCurrent;
		private static UserAccountInfo userAccountInfo;
		/// <summary>
		/// HandleLoginSuccessful and LoggedOutSet both use this field through member access with no
		/// null check, so it must be assigned before either of them runs.
		/// </summary>
		private static UserAuthorization userAuthorization;
		/// <summary>
		/// This snapshot is taken at login, replaced on each ring group change and set to null by
		/// LoggedOutSet. While it is null, HandleRingGroupInfoChanged skips the member comparison.
		/// </summary>
		private static List<string> currentRingGroupLocalNumbers;
		private static object clientAuthenticateSignal;
		private static object userAccountInfoReceivedSignal;
		private static object emergencyAddressReceivedSignal;
		private static object emergencyAddressStatusReceivedSignal;
		/// <summary>
		/// These callback signatures take raw pointers to native types, which is why the class and
		/// the delegates are declared unsafe.
		/// </summary>
		private unsafe delegate void ClientAuthenticateResultDelegate(global::std.istring* statusCode);
		private unsafe delegate void CoreResponseDelegate(global::std.istring* responseCode);
		private unsafe delegate void EmergencyAddressDelegate(IstiEmergencyAddress* rsEmergencyAddress);
		private unsafe delegate void EmergencyAddressStatusDelegate(global::std.istring* status);
		private static object messageViewerStateChangedSignal;
		private delegate void MessageViewerStateDelegate(IstiMessageViewer.EState eState);
		private unsafe delegate void UserAccountInfoDelegate(IstiUser* rsUser);
		/// <summary>
		/// The private constructor stops outside code from creating instances; callers use the
		/// class only through its static members.
		/// </summary>
		private CoreService()
		{
		}
		/// <summary>
		/// This is a public counterpart of the protected raise_CallListReceived, with the same
		/// snapshot-then-invoke pattern, for callers outside the class hierarchy.
		/// </summary>
		public static void RaiseCallListReceived(CallList callList)
		{
			CallListEvent callListEvent = CoreService.CallListReceived;
			if (callListEvent != null)
			{
				callListEvent(callList);
			}
		}
		public static string PhoneNumber
		{
			get
			{
				return CoreService.phoneNumber;
			}
		}
		public static string Pin
		{
			get
			{
				return CoreService.accountPin;
			}
		}
		public static EmergencyAddress EmergencyAddressCurrent
		{
			get
			{
				return CoreService.emergencyAddressCurrent;
			}
			set
			{
				CoreService.emergencyAddressCurrent = value;
			}
		}
		public static UserAccountInfo AccountInfo
		{
			get
			{
				return CoreService.userAccountInfo;
			}
			set
			{
				CoreService.userAccountInfo = value;
			}
		}
		public static UserAuthorization Authorization
		{
			get
			{
				return CoreService.userAuthorization;
			}
			set
			{
				CoreService.userAuthorization = value;
			}
		}
		public static bool LoggedIn
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return CoreService.m_loggedIn;
			}
		}
		/// <summary>
		/// The result defaults to 30 and is replaced by FavoritesQuota only when account info is
		/// loaded and the quota parses as an int. For example "25" gives 25, while null, "" or
		/// "abc" give 30. There is no range check, so "-1" gives -1.
		/// </summary>
		public static int MaxFavoritesCount
		{
			get
			{
				int result = 30;
				if (CoreService.userAccountInfo != null)
				{
					int quota;
					if (int.TryParse(CoreService.userAccountInfo.FavoritesQuota, out quota))
					{
						result = quota;
					}
				}
				return result;
			}
		}
		/// <summary>
		/// The three overloads feed locally made changes into ReceivedUserSetting, so they reach
		/// the same subscribers as server settings. Values are turned into strings: an int with
		/// ToString, so 5 becomes "5".
		/// </summary>
		public static void LocalUserSettingChanged(string settingName, int settingValue)
		{
			SettingEvent settingEvent = CoreService.ReceivedUserSetting;
			if (settingEvent != null)
			{
				settingEvent(settingName, settingValue.ToString());
			}
		}
		/// <summary>
		/// A bool becomes "1" or "0", never "True" or "False".
		/// </summary>
		public static void LocalUserSettingChanged(string settingName, [MarshalAs(UnmanagedType.U1)] bool settingValue)
		{
			SettingEvent settingEvent = CoreService.ReceivedUserSetting;
			if (settingEvent != null)
			{
				settingEvent(settingName, settingValue ? "1" : "0");
			}
		}
		/// <summary>
		/// A string value is forwarded unchanged, including null.
		/// </summary>
		public static void LocalUserSettingChanged(string settingName, string settingValue)
		{
			SettingEvent settingEvent = CoreService.ReceivedUserSetting;
			if (settingEvent != null)
			{
				settingEvent(settingName, settingValue);
			}
		}
		/// <summary>
		/// This method acts only in NoIntMode or HearingMode. There, Contact raises
		/// ContactItemsChanged and returns, and Blocked raises BlockedItemsChanged with an empty
		/// id. Any other list type, and any other interface mode, raises nothing.
		/// </summary>
		public static void GetCallList(CallListType callListType, int count)
		{
			InterfaceMode value = PropertyManager.UserInterfaceMode.Value;
			if (value == InterfaceMode.NoIntMode || value == InterfaceMode.HearingMode)
			{
				if (callListType == CallListType.Contact)
				{
					CoreService.raise_ContactItemsChanged();
					return;
				}
				if (callListType == CallListType.Blocked)
				{
					string empty = string.Empty;
					BlockedListEvent blockedItemsChanged = CoreService.BlockedItemsChanged;
					if (blockedItemsChanged != null)
					{
						blockedItemsChanged(empty);
					}
				}
			}
		}
		/// <summary>
		/// The result is true only when RingGroupManager reports ring group membership and the
		/// stored phone number matches the account's RingGroupLocalNumber. The match uses
		/// string.Equals, an ordinal, case-sensitive comparison. Because &amp;&amp; short-circuits,
		/// userAccountInfo is read only when the account is in a ring group.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsUsingRingGroupLogin()
		{
			return RingGroupManager.IsInRingGroup() && CoreService.phoneNumber.Equals(CoreService.userAccountInfo.RingGroupLocalNumber);
		}
		/// <summary>
		/// The assert is compiled in because of the DEBUG define at the top of the file, so it
		/// fires in every build when account info has not been loaded yet. The local PIN is stored
		/// before UpdateCoreAuthenticationPin runs, so Pin already returns the new value during
		/// that call.
		/// </summary>
		public static void UpdatePinInApp(string pin)
		{
			bool flag = CoreService.userAccountInfo == null;
			Debug.Assert(!flag);
			CoreService.accountPin = pin;
			CoreService.UpdateCoreAuthenticationPin(pin);
		}
		/// <summary>
		/// This method forces interpreter-style settings. Speeds are touched only when
		/// AutoSpeedSetting is not already Limited: it is then set to Limited and both directions
		/// are capped at 4096000, each followed by Send(). Repeat calls therefore do not resend the
		/// speeds. Only those three speed properties have Send() called here; the other properties
		/// only get a new Value.
		/// </summary>
		public static void ApplyInterpreterSettings()
		{
			VideoPhoneEngine.Instance.VRCLEnabled = true;
			PropertyManager.MinimizeOnClose.Value = false;
			PropertyManager.EnableAudio.Value = true;
			PropertyManager.AudioPrivacy.Value = false;
			PropertyManager.EnableH265.Value = true;
			if (PropertyManager.AutoSpeedSetting.Value != AutoSpeed.Limited)
			{
				PropertyManager.AutoSpeedSetting.Value = AutoSpeed.Limited;
				PropertyManager.AutoSpeedSetting.Send();
				PropertyManager.MaxReceiveSpeed.Value = 4096000;
				PropertyManager.MaxReceiveSpeed.Send();
				PropertyManager.MaxSendSpeed.Value = 4096000;
				PropertyManager.MaxSendSpeed.Send();
			}
		}
		/// <summary>
		/// ContactItemsChanged is raised after the error so listeners reload the contact list even
		/// when the operation failed.
		/// </summary>
		private static void HandleContactItemError(string error)
		{
			Action<string> action = CoreService.ContactItemError;
			if (action != null)
			{
				action(error);
			}
			CoreService.raise_ContactItemsChanged();
		}
		/// <summary>
		/// The steps run in a set order. Network settings are updated first. The ring group
		/// snapshot is captured before LoggedInSet raises UserLoggedIn, so later
		/// HandleRingGroupInfoChanged calls have a baseline. userAuthorization.IsLoggedIn is set
		/// only after the UserLoggedIn handlers have run. InterpreterMode and VRIMode then also get
		/// ApplyInterpreterSettings; other modes skip that step.
		/// </summary>
		private static void HandleLoginSuccessful()
		{
			NetworkUtility.UpdateNetworkSettings();
			CoreService.currentRingGroupLocalNumbers = CoreService.GetRingGroupLocalNumbers();
			CoreService.LoggedInSet();
			CoreService.userAuthorization.IsLoggedIn = true;
			switch (PropertyManager.UserInterfaceMode.Value)
			{
			case InterfaceMode.InterpreterMode:
			case InterfaceMode.VRIMode:
				CoreService.ApplyInterpreterSettings();
				break;
			}
		}
		/// <summary>
		/// LoggedOutSet always receives InvalidCredentials, whatever the failure reason, so
		/// UserLoggedOut fires first with that reason. Its handlers still see the old phone number
		/// and PIN. Both are then set to null, and LoginFailed is raised last with the actual
		/// reason.
		/// </summary>
		private static void HandleLoginFailed(LoginFailureReason reason)
		{
			CoreService.LoggedOutSet(UserLoggedOutReason.InvalidCredentials);
			CoreService.phoneNumber = null;
			CoreService.accountPin = null;
			Action<LoginFailureReason> action = CoreService.LoginFailed;
			if (action != null)
			{
				action(reason);
			}
		}
		/// <summary>
		/// The method has two phases. While account info is loaded, it raises RingGroupInfoChanged
		/// with the account and the full item list, then UserAccountInfoReceived with the same
		/// account. After that it compares the old and new local-number snapshots.
		/// </summary>
		private static void HandleRingGroupInfoChanged()
		{
			if (CoreService.userAccountInfo != null)
			{
				UserAccountInfo accountInfo = CoreService.userAccountInfo;
				List<RingGroupInfo> value = CoreService.RingGroupItemsGetAll();
				RingGroupInfoChangedEvent ringGroupInfoChanged = CoreService.RingGroupInfoChanged;
				if (ringGroupInfoChanged != null)
				{
					ringGroupInfoChanged(accountInfo, value);
				}
				UserAccountInfo accountInfo2 = CoreService.userAccountInfo;
				UserAccountInfoEvent userAccountInfoReceived = CoreService.UserAccountInfoReceived;
				if (userAccountInfoReceived != null)
				{
					userAccountInfoReceived(accountInfo2);
				}
			}
			// Worked example: the old snapshot is {A, B} and the fresh one is {B, C}. The first
			// loop finds A missing, so removed is [A]. The second loop finds C new, so added is
			// [C]. RingGroupMembersChanged([C], [A]) is raised. The snapshot is replaced even when
			// nothing differs and no event fires. List.Contains is a linear scan, so the cost
			// grows with the product of both sizes.
			if (null != CoreService.currentRingGroupLocalNumbers)
			{
				// list collects the added numbers and list2 the removed ones, matching the
				// argument order of RingGroupMembersChanged.
				List<string> list = new List<string>();
				List<string> list2 = new List<string>();
				List<string> items = CoreService.currentRingGroupLocalNumbers;
				CoreService.currentRingGroupLocalNumbers = CoreService.GetRingGroupLocalNumbers();
				foreach (string item in items)
				{
					if (!CoreService.currentRingGroupLocalNumbers.Contains(item))
					{
						list2.Add(item);
					}
				}
				foreach (string item2 in CoreService.currentRingGroupLocalNumbers)
				{
					if (!items.Contains(item2))
					{
						list.Add(item2);
					}
				}
				if (list.Count > 0 || list2.Count > 0)
				{
					RingGroupMembersChangedEvent ringGroupMembersChanged = CoreService.RingGroupMembersChanged;
					if (ringGroupMembersChanged != null)
					{
						ringGroupMembersChanged(list, list2);
					}
				}
			}
		}
		/// <summary>
		/// User settings, account info, authorization and the ring group snapshot are all cleared
		/// before UserLoggedOut is raised, so handlers already see an empty session. A repeated
		/// logout only logs a warning, but it still clears the state and raises the event again.
		/// </summary>
		internal static void LoggedOutSet(UserLoggedOutReason reason)
		{
			PropertyManager.RemoveUserSettings();
			CoreService.userAccountInfo = null;
			CoreService.userAuthorization.Clear();
			CoreService.currentRingGroupLocalNumbers = null;
			if (CoreService.m_loggedIn)
			{
				CoreService.m_loggedIn = false;
			}
			else
			{
				Logger.TraceWarning("User is already set as logged out");
			}
			Action<UserLoggedOutReason> action = CoreService.UserLoggedOut;
			if (action != null)
			{
				action(reason);
			}
		}
		/// <summary>
		/// This internal wrapper, like RaiseOfflineModeSaveError below, lets other classes in the
		/// assembly trigger an event whose raise_ helper is protected.
		/// </summary>
		internal static void HandleRingGroupCreated()
		{
			CoreService.raise_RingGroupCreated();
		}
		internal static void RaiseOfflineModeSaveError()
		{
			CoreService.raise_OfflineModeSaveError();
		}
		internal static void RaiseBlockedItemsChanged(string itemId)
		{
			BlockedListEvent blockedItemsChanged = CoreService.BlockedItemsChanged;
			if (blockedItemsChanged != null)
			{
				blockedItemsChanged(itemId);
			}
		}
		/// <summary>
		/// The cast to MessageViewerStates maps by underlying numeric value, not by member name.
		/// </summary>
		internal static void RaiseMessageFilePlayStateNotify(IstiMessageViewer.EState A_0)
		{
			Action<MessageViewerStates> messageFilePlayStateNotify = CoreService.MessageFilePlayStateNotify;
			if (messageFilePlayStateNotify != null)
			{
				messageFilePlayStateNotify((MessageViewerStates)A_0);
			}
		}
		/// <summary>
		/// UserLoggedIn is raised only on the false-to-true transition. A second call while already
		/// logged in logs a warning and raises nothing.
		/// </summary>
		internal static void LoggedInSet()
		{
			if (!CoreService.m_loggedIn)
			{
				CoreService.m_loggedIn = true;
				CoreService.raise_UserLoggedIn();
				return;
			}
			Logger.TraceWarning("User is already set as logged in");
		}
	}
}
