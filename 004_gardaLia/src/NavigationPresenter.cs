/*
 * Opens, tracks and closes the application's windows and dialogs, and reacts to call,
 * core-service, conference, power, session and single-instance events by showing the right window
 * or message. Initialize attaches the event handlers, starts the services and then either signs in
 * from the cache or shows the login window; Shutdown detaches most of those handlers and stops the
 * services. Each open window is held in a static field that acts as its "is showing" state: Closed
 * handlers or the code after a modal ShowDialog set it back to null. Most entry points check
 * IsInvokeRequired and re-post themselves to the WPF dispatcher through Invoke or BeginInvoke, so
 * window work runs on the UI thread. MyPhone group notifications that arrive during a call or
 * while another dialog is up are kept as pending flags or a pending invite.
 * CheckPendingMyPhoneNotifications shows them later, after a call ends, terminates, or a MyPhone
 * window closes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Common.Managers;
using Common.USBLight;
using gardaLia.Controls;
using gardaLia.Dialogs;
using gardaLia.Dialogs.PhotoEditor;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.Presenters;
using gardaLia.Presenters.Dialogs;
using gardaLia.ViewModels;
using gardaLia.ViewModels.CallWindow;
using gardaLia.ViewModels.Phonebook.Panels;
using gardaLia.ViewModels.Settings;
using gardaLia.ViewModels.SharedText;
using gardaLia.ViewModels.SignMail;
using gardaLia.ViewModels.Windows;
using gardaLia.Views;
using gardaLia.Views.AttachedProperties;
using gardaLia.Views.Cursors;
using gardaLia.Views.Enumerations;
using gardaLia.Views.ExtensionMethods;
using gardaLia.Views.Localization;
using gardaLia.Views.UserControls;
using gardaLia.Views.Windows;
using gardaLia.ViewModels.Phonebook;
using System.Linq;
using gardaLia.Logic.CallInformation;
using gardaLia.Logic.Logging;
using gardaLia.Logic.Messaging;
using System.ComponentModel;

namespace gardaLia
{
	/// <summary>
	/// NavigationPresenter is the class that is responsible for the show,
	/// hide and setup of various windows. This class includes some types
	/// of logic related to the various windows (for example: when to show
	/// the incoming call window, what should be set on the same call window ...),
	/// but anything requiring complex logic will be moved to a logic class.
	/// </summary>
	public static class NavigationPresenter
	{
		#region Variables

		/// <summary>
		/// Set the first time UpdateUserAccountInfo sees account info while the main window is
		/// shown, so the USB driver warning runs once per sign-in; Clear lowers it again for the
		/// next sign-in.
		/// </summary>
		private static bool _initializedAfterSignIn = false;

		/// <summary>
		/// ShowWait stores the dialog here before its modal ShowDialog starts and CloseWait nulls
		/// it after closing, so IsWaitShowing and UpdateWaitDialog can tell whether a wait dialog
		/// is up.
		/// </summary>
		private static Wait _waitDialog = null;
		/// <summary>
		/// Read and written under IncomingCallLock when an incoming call arrives and when
		/// ShowVideoCallWindow replaces the incoming window with the call window.
		/// </summary>
		public static IncomingCallWindow _incomingCallWindow = null;
		/// <summary>
		/// Created by ShowVideoCallWindow and dropped when a call terminates, in Clear and in
		/// Shutdown. While set, it owns the transfer and add-call windows, turns a second incoming
		/// call into a call-waiting alert and blocks greeting recording.
		/// </summary>
		internal static VideoCallWindow _videoCallWindow = null;
		/// <summary>
		/// Set by InitiateSignMail and cleared by CloseSignMailRecordWindow,
		/// OnSignMailRecordWindowClosed and SignOut; while set, InitiateSignMailGreetingRecord
		/// refuses to open the greeting recorder.
		/// </summary>
		private static SignMailWindow _signMailWindow = null;
		/// <summary>
		/// Non-null only while InitiateSignMailGreetingRecord is blocked in the recorder's
		/// ShowDialog; IsPsmgRecordingWindowShowing reports it and
		/// CloseSignMailGreetingRecordWindow force-closes it.
		/// </summary>
		private static SignMailGreetingRecord _signMailGreetingWindow = null;
		/// <summary>
		/// IsProfilePhotoWindowShowing reports whether this is set, and CloseProfilePhotoWindow
		/// closes and clears it during sign-out.
		/// </summary>
		public static PhotoEditWindow photoEditor = null;
		/// <summary>
		/// Both ConfirmCancelWindow fields are single instances: their Closed handlers reset them
		/// to null, so the next Show call builds a fresh window and view model instead of
		/// reactivating a closed one.
		/// </summary>
		public static ConfirmCancelWindow savedTextEditor = null;
		public static ConfirmCancelWindow selectContactWindow = null;
		/// <summary>
		/// Also counted by IsMyPhoneNotificationWindowShowing, so while this password window is up
		/// no MyPhone notification dialog is opened on top of it.
		/// </summary>
		public static AccountInfoChangePasswordWindow _accountInformationChangePasswordWindow = null;
		public static ChangePasswordWindow changePasswordWindow = null;
		/// <summary>
		/// The three MyPhone notification windows below are each counted by
		/// IsMyPhoneNotificationWindowShowing, which ShouldDisplayMyPhoneDialog uses to hold
		/// further notifications until they are gone.
		/// </summary>
		public static MyPhoneReceiveInvitationWindow _myPhoneReceiveInvitationWindow = null;
		public static MyPhoneRemovedWindow _myPhoneRemovedWindow = null;
		/// <summary>
		/// Works as a re-entrancy guard in CoreServicesModel_AnnounceCannotDetermineWhichLogin:
		/// while it is set, a second request to choose an account is ignored.
		/// </summary>
		public static SelectLoginAccountDialog _selectLoginAccountDialog = null;
		public static MyPhoneGroupCreatedWindow _myPhoneGroupCreatedByCIRWindow = null;		
		/// <summary>
		/// The transfer and add-call windows are single instances: a non-null field makes the Show
		/// method do nothing, and each window's Closed handler resets its field and re-enables the
		/// main window.
		/// </summary>
		public static CallTransferWindow callTransferWindow = null;
		public static AddCallWindow addCallWindow = null;
		/// <summary>
		/// Reused by CreateSettingsWindow and nulled by OnSettingsWindowClosed, CloseSettingsWindow
		/// and ShowLoginWindow; MyPhone dialogs, the greeting recorder and greeting previews use it
		/// as their owner.
		/// </summary>
		public static SettingsWindow _settingsWindow = null;
		/// <summary>
		/// Set by ShowLoginWindow and reset by the window's Closed handler; while it is set,
		/// IsSignInAllowed refuses to open another login window.
		/// </summary>
		public static UserLogin _userLogin = null;
		/// <summary>
		/// Replaced by SetUpToast, which first shuts down the previous presenter, and shut down and
		/// cleared in Shutdown.
		/// </summary>
		static ToastPresenter toastPresenter = null;

		/// <summary>
		/// Slot numbers into videoPlayerWindows, one player window per slot; only slot 0 triggers
		/// Video Center telemetry when its URL changes or it closes.
		/// </summary>
		internal const int VIDEO_CENTER_WINDOW_INDEX = 0;
		internal const int SIGN_MAIL_PREVIEW_WINDOW_INDEX = 1;
		internal const int LEARN_MORE_VIDEO_WINDOW_INDEX = 2;

		/// <summary>
		/// Its length of 3 matches the three slot constants above; OnVideoPlayerWindowClosed clears
		/// a slot when its window closes and Clear drops all slots without closing them.
		/// </summary>
		private static readonly VideoPlayerWindow[] videoPlayerWindows = new VideoPlayerWindow[3];
		/// <summary>
		/// A single SignMail player reused for every message: ShowSignMail only replaces its source
		/// and pause point when it is already open.
		/// </summary>
		private static SignMailPlayerWindow signMailPlayerWindow = null;

		/// <summary>
		/// Holds the text of the error box currently on screen so ShowError does not stack a second
		/// box with the same text; it is reset to empty when that box is dismissed.
		/// </summary>
		public static string CurrentErrorMessage = string.Empty;

		/// <summary>
		/// Both flags keep UpdateUserAccountInfo and Clear from closing the wait dialog during an
		/// automatic MyPhone re-login; CoreServicesModel_AnnounceReceivedAllUserSettings lowers
		/// whichever is set, switches the settings page and closes the wait dialog, and
		/// ResetMyPhoneLogin lowers both.
		/// </summary>
		private static bool _myPhoneAutomaticLoginRemovedFromGroup = false;
		private static bool _myPhoneAutomaticLoginGroupCreatedByCIR = false;

		/// <summary>
		/// Set when core delivers account info and lowered by ResetUserLogin;
		/// CoreServicesModel_AnnounceReceivedAllUserSettings refreshes the account display only
		/// while it is true.
		/// </summary>
		private static bool _userAccountInfoReceived = false;
		/// <summary>
		/// Raised by CoreServicesModel_AnnounceMyPhoneGroupRemoved and lowered by
		/// ProcessMyPhoneRemovedNotification, OnMyPhoneGroupCreated and SignOut;
		/// CheckPendingMyPhoneNotifications acts on it.
		/// </summary>
		private static bool _unprocessedMyPhoneRemovedNotification = false;	// we need to record this as unprocessed, because sometimes the receipt of the member removed event
																				// comes before we're ready to handle it, and we need an unconditional way to handle the situation
		private static bool _unprocessedMyPhoneGroupCreatedByCIRNotification = false;

		/// <summary>
		/// While true, the credentials-validated and validate-error events are ignored here: the
		/// settings panel is not told and no error box appears.
		/// </summary>
		public static bool _validatingOldPasswordForUpdatePassword = false;

		/// <summary>
		/// Checked when a call terminates or ends; when it is set, ProcessPendingRestart schedules
		/// the restart instead of restarting during a call.
		/// </summary>
		internal static bool pendingRestart = false;
		/// <summary>
		/// isRestarting, guarded by restartLock, lets only the first ProcessPendingRestart start a
		/// restart task, even though both call-terminated and call-ended handlers may see
		/// pendingRestart.
		/// </summary>
		private static bool isRestarting = false;
		private static readonly object restartLock = new object();

		/// <summary>
		/// When true, CoreServicesModel_AnnounceReceivedAllUserSettings leaves the main window
		/// hidden after sign-in.
		/// </summary>
		public static bool isHiddenInTray = false;

		/// <summary>
		/// Holds the latest invite until a dialog can show it; a newer invite overwrites an unshown
		/// one, and ProcessMyPhoneInviteRequest, group removal, group creation and SignOut clear
		/// it.
		/// </summary>
		public static RingGroupInviteInfo UnprocessedMyPhoneGroupInviteInfo { get; set; }

		public static readonly Version Windows7Version = new Version(6, 1);

		/// <summary>
		/// Starts true and is switched to false for the rest of the process by HEVC_MediaFailed,
		/// which then asks the message for a URL built with this value.
		/// </summary>
		internal static bool AllowHEVC = true;

		/// <summary>
		/// Serializes creation of the incoming call window in
		/// CallServicesModel_AnnounceIncomingCall with its replacement by the call window in
		/// ShowVideoCallWindow.
		/// </summary>
		public static object IncomingCallLock = new object();

		public static bool MainWindowWasMinimized { get; set; }

		#endregion

		#region Events

		/// <summary>
		/// Raised on the UI thread by ShowVideoCallWindow each time a call starts dialing or
		/// connecting, after the call window exists.
		/// </summary>
		public static event Action<Call> AnnounceCallWindows;
		/// <summary>
		/// Relayed on the UI thread by CallServicesModel_AnnounceCallTerminated before the call
		/// window reference is dropped.
		/// </summary>
		public static event Action AnnounceCallTerminated;

		/// <summary>
		/// CallEnded carries the flag from CallServicesModel.AnnounceCallEnded unchanged;
		/// AnnounceCallEnded is raised on the UI thread.
		/// </summary>
		public delegate void CallEnded(bool izWasActive);

		public static event CallEnded AnnounceCallEnded;

		/// <summary>
		/// Matches ShowVideoPlayerWindow's four parameters so the method can be re-posted to the
		/// dispatcher with its arguments.
		/// </summary>
		public delegate void ShowVideoPlayerWindowDelegate(string url, int windowIndex, MessageListItem messageListItem, MessageUrl messageUrl);

		#endregion Events

		#region Constructor

		/// <summary>
		/// Runs once, before any other member of the class is first used, and initializes
		/// RejectIncomingCallsLogic between the two trace lines.
		/// </summary>
		static NavigationPresenter()
		{
			Engine.Logger.Trace("PropertyManager.Initialize() - start", default(TraceCategory));
			RejectIncomingCallsLogic.Initialize();
			Engine.Logger.Trace("PropertyManager.Initialize() - finish", default(TraceCategory));
		}

		/// <summary>
		/// Handle any global initialization that's required.
		/// </summary>
		public static async void Initialize()
		{
			// Initialize is async void, so its caller returns at the first await and cannot see
			// its exceptions. The assert callback logger is set up first, ahead of every
			// subscription and service start below.
			CallbackLogger.Instance = new CallbackLogger(AssertMessage.SendAssertMessage);

			// Power and session events drive suspend/resume and lock/unlock handling; both are
			// detached again in Shutdown.
			Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
			Microsoft.Win32.SystemEvents.SessionSwitch += SystemEvents_SessionChanged;

			CallServicesModel.AnnounceIncomingCall += CallServicesModel_AnnounceIncomingCall;
			CallServicesModel.AnnounceCallTerminated += CallServicesModel_AnnounceCallTerminated;
			CallServicesModel.AnnounceCallEnded += CallServicesModel_AnnounceCallEnded;

			// Both dialing and connecting call ShowVideoCallWindow; the second call finds a window
			// already open and only raises AnnounceCallWindows again.
			Call.CallConnecting += ShowVideoCallWindow;
			Call.CallDialing += ShowVideoCallWindow;
			// Assigned with = rather than +=, so this replaces any previous prompt;
			// ConferenceManager calls it and gets back whether to continue as a VRS call.
			ConferenceManager.PromptUserForVrsCall = PromptUserForVrsCall;

		    ConferenceManager.VrsCallNotAllowed += ConferenceManager_VrsCallNotAllowed;

		    ConferenceManager.CallCannotBeDialed += OnCallCannotBeDialed;

			CoreService.UserAccountInfoReceived += CoreService_UserAccountInfoReceived;

			ConferenceManager.SelfCertificationRequired += ConferenceManager_SelfCertificationRequired;
			ConferenceManager.SignMailMessageSendFailed += ConferenceManager_SignMailMessageSendFailed;
			ConferenceManager.IsCoreConnectedChanged += OnIsCoreConnectedChanged;
			ConferenceManager.RemoteMailBoxFull += OnRemoteMailBoxFull;
			// Authorization kicks off the signed-in sequence: OnUserAuthorized requests all user
			// settings, whose arrival is handled by
			// CoreServicesModel_AnnounceReceivedAllUserSettings.
			UserAuthorization.Authorized += OnUserAuthorized;

			CoreServicesModel.AnnounceReceivedAllUserSettings += CoreServicesModel_AnnounceReceivedAllUserSettings;
			CoreServicesModel.AnnounceCannotDetermineWhichLogin += CoreServicesModel_AnnounceCannotDetermineWhichLogin;
			CoreServicesModel.AnnounceMyPhoneDisplayModeChanged += CoreServicesModel_AnnounceMyPhoneDisplayModeChanged;
			CoreServicesModel.AnnounceMyPhoneGroupCreateError += CoreServicesModel_AnnounceMyPhoneGroupCreateError;
			CoreServicesModel.AnnounceMyPhoneGroupCredentialsUpdateError += CoreServicesModel_AnnounceMyPhoneGroupCredentialsUpdateError;
			CoreServicesModel.AnnounceMyPhoneGroupCredentialsValidated += CoreServicesModel_AnnounceMyPhoneGroupCredentialsValidated;
			CoreServicesModel.AnnounceMyPhoneGroupCredentialsValidateError += CoreServicesModel_AnnounceMyPhoneGroupCredentialsValidateError;
			CoreServicesModel.AnnounceMyPhoneGroupInfoChanged += CoreServicesModel_AnnounceMyPhoneGroupInfoChanged;
			CoreServicesModel.AnnounceMyPhoneGroupInviteAcceptError += CoreServicesModel_AnnounceMyPhoneGroupInviteAcceptError;
			CoreServicesModel.AnnounceMyPhoneGroupInviteInfoReceived += CoreServicesModel_AnnounceMyPhoneGroupInviteInfoReceived;
			CoreServicesModel.AnnounceMyPhoneGroupItemAdded += CoreServicesModel_AnnounceMyPhoneGroupItemAdded;
			CoreServicesModel.AnnounceMyPhoneGroupItemAddError += CoreServicesModel_AnnounceMyPhoneGroupItemAddError;
			CoreServicesModel.AnnounceMyPhoneGroupItemDeleted += CoreServicesModel_AnnounceMyPhoneGroupItemDeleted;
			CoreServicesModel.AnnounceMyPhoneGroupItemDeleteError += CoreServicesModel_AnnounceMyPhoneGroupItemDeleteError;
			CoreServicesModel.AnnounceMyPhoneGroupItemEdited += CoreServicesModel_AnnounceMyPhoneGroupItemEdited;
			CoreServicesModel.AnnounceMyPhoneGroupItemEditError += CoreServicesModel_AnnounceMyPhoneGroupItemEditError;
			CoreServicesModel.AnnounceMyPhoneGroupRemoved += CoreServicesModel_AnnounceMyPhoneGroupRemoved;
			CoreService.RingGroupCreated += OnMyPhoneGroupCreated;
			CoreService.OfflineModeSaveError += OnOfflineModeSaveError;
			CoreService.UserLoggedOut += OnUserLoggedOut;
			// These handlers react to requests from another launch of the application; each posts
			// its work to the dispatcher.
			WpfSingleInstance.OnUserAccountReceived += WpfSingleInstance_OnUserAccountReceived;
			WpfSingleInstance.OnProtocolUrlReceived += WpfSingleInstance_OnProtocolUrlReceived;
			WpfSingleInstance.OnActivateApplication += WpfSingleInstance_OnActivateApplication;

		    // All event handlers above are attached before the services start below, so events
		    // raised while those services initialize already reach them.
		    ConferenceManager.Initialize(UpdateModel.CurrentVersion);
			DialogPresenter.StartUpAll();
			CoreServicesModel.Initialize();
			MessageServicesModel.Initialize();
			StateNotifyServiceModel.Initialize();
			CallServicesModel.Initialize("");
			ContactPhotoManager.Instance.Initialize();
			CallServicesModel.InitializeSingletons();


			// Audio recording and playout devices come from local preferences and are selected
			// before any call can start.
			AudioManager.SelectDevice(LocalDevicePreferences.AudioRecordingDevice, LocalDevicePreferences.AudioPlayoutDevice);

			SetUpToast();

			VideoCapabilitiesLogic.PopulateVideoCapabilities();

			// Device-change notifications are registered here, unregistered on suspend and
			// registered again on resume.
			App.Current.RegisterDeviceChange();

			VideoPhoneEngine.Instance.Favorites.FavoriteError += OnFavoriteError;

			// The cached sign-in is tried only outside agent interface mode; in agent mode
			// InstantLogIn keeps whatever value it already had.
			if (EnabledUserSettingsVM.Instance.IsAgentInterfaceMode == false)
			{
				StartupLogic.Instance.InstantLogIn = CoreService.LogInUsingCache(LoginHelpers.LastUser, LoginHelpers.LastUserPassword);
			}
			// A cached sign-in goes straight to the main window for the last user; otherwise the
			// login window opens.
			if (StartupLogic.Instance.InstantLogIn)
			{
				// Signed in from the cache: the restart credentials are spent (the login window clears them otherwise).
				LoginHelpers.RestartUserID = LoginHelpers.RestartPassword = string.Empty;
				// The start time is stamped before the main window is built and shown.
				StartupLogic.Instance.LoginStartTime = DateTime.Now;
				MainWindowPresenter.InitializeMainWindow(LoginHelpers.LastUser);
				await MainWindowPresenter.Show(LoginHelpers.LastUser);
			}
			else
			{
				ShowLoginWindow();
            }
		}

		private static void OnRemoteMailBoxFull()
		{
			// The call's values are read now, on the raising thread, so the posted lambda works
			// with them as they were when the event fired.
			Call call = CallServicesModel.ActiveCall;
			bool? isDirectSignMail = call?.IsDirectSignMail;
			string dialString = call?.DialString;
			string calledName = call?.CalledName;

			Application.Current.Dispatcher.InvokeAsync(async () =>
			{
				// For a direct SignMail, the user may instead dial the number: the active call and
				// recording flag are reset before StartCall dials the captured number as a CirDial
				// with the called name.
				if (isDirectSignMail == true)
				{
					if (await MessageBoxEx.ShowCall(Localize.GetString(LocalizationNames.SignMailCenterMailboxFullCoreDialOutManner), CallServicesModel.DefaultSignMailErrorTitle))
					{
						CallServicesModel.ActiveCall = null;
						CallServicesModel.RecordingSignMail = false;
						CallServicesModel.StartCall(dialString, DialSource.CirDial, calledName);
					}
				}
				else
				{
					// Any other mailbox-full case only gets an information box.
					await MessageBoxEx.Show(Localize.GetString(LocalizationNames.SignMailCenterMailboxFull));
				}
			});
		}

		private static bool PromptUserForVrsCall(Call call)
		{
			// Runs synchronously on the dispatcher, so the thread asking ConferenceManager waits
			// for the user's answer and receives it as the return value.
			return Invoke(() =>
			{
				PromptWindow dialog = new PromptWindow
				{
					Title = Localize.GetString(LocalizationNames.PublicPhoneWarningTitle),
					Text = Localize.GetString(LocalizationNames.PublicPhoneWarningMessage),
					AcceptIcon = IconTypes.IconWarning,
					AcceptText = Localize.GetString(LocalizationNames.PublicPhoneYes),
					DeclineIcon = IconTypes.IconCancel,
					DeclineText = Localize.GetString(LocalizationNames.PublicPhoneNo)
				};
				// Owned by the topmost modal window above the main window, so the prompt stacks
				// over any dialog already open.
				dialog.SetOwner(WindowEM.FindTopModalWindow(App.Current.MainWindow));
				bool? result = dialog.ShowDialog();
				// A dialog closed without a choice gives null, which GetValueOrDefault turns into
				// false, so the call is hung up as for an explicit No.
				bool shouldUseVrs = result.GetValueOrDefault();
				if (!shouldUseVrs)
				{
					call.BeginHangUp();
				}

				return shouldUseVrs;
			});
		}

		internal static async void DisplayCallDialog(string dialString, string title, string message, string nameFromCallList)
		{
			// A yes answer dials the number as a CirDial with the supplied name; a no answer does
			// nothing.
			if (await MessageBoxEx.ShowCall(message, title))
			{
				CallServicesModel.StartCall(dialString, DialSource.CirDial, nameFromCallList);
			}
		}

		private static async void ConferenceManager_SignMailMessageSendFailed()
		{
			string error = Localize.GetString(LocalizationNames.SignMailSendingError);
			await MessageBoxEx.ShowError(Localize.GetString(LocalizationNames.SignMailSendingErrorCould), error);
		}

		private static void SetUpToast()
		{
			// Shutting down the old presenter first means calling this twice never leaves two
			// presenters running.
			if (toastPresenter != null)
			{
				toastPresenter.Shutdown();
				toastPresenter = null;
			}

			toastPresenter = new ToastPresenter();
			toastPresenter.Startup();
		}

		/// <summary>
		/// Reset the receivedUserAccountInfo flag.
		/// </summary>
		public static void ResetUserLogin()
		{
			// After this, CoreServicesModel_AnnounceReceivedAllUserSettings skips the account
			// display update until account info arrives again.
			_userAccountInfoReceived = false;
		}

		/// <summary>
		/// Reset the member removed and group created flags.
		/// </summary>
		public static void ResetMyPhoneLogin()
		{
			_myPhoneAutomaticLoginRemovedFromGroup = false;
			_myPhoneAutomaticLoginGroupCreatedByCIR = false;
		}

		private static void WpfSingleInstance_OnActivateApplication()
		{
			// If no MainWindow is set, the first open window is promoted; with no windows open at
			// all, the request does nothing.
			BeginInvoke(() =>
				{
					if (App.Current.MainWindow == null)
					{
						App.Current.MainWindow = App.Current.Windows.Cast<Window>().FirstOrDefault();
					}
					if (App.Current.MainWindow != null)
					{
						App.Current.Activate();
						App.Current.MainWindow.FlashWindowEx();
					}
				});
		}

		private static void WpfSingleInstance_OnUserAccountReceived(string user, string password)
		{
			BeginInvoke(() =>
				{
					// Credentials passed from another launch are stored as the remembered last
					// user and saved, and an open login window reloads its user list.
					User u = new User(user, password);
					LoginHelpers.AddOrUpdateUser(u);
					LoginHelpers.RememberMe = true;
					LoginHelpers.LastUser = u.Username;
					LoginHelpers.Save();
					_userLogin?.LoadUsers();
				});
		}

		private static void WpfSingleInstance_OnProtocolUrlReceived(string dialString)
		{
			BeginInvoke(() =>
				{
					// The app is brought forward first; then the number is dialed at once when
					// signed in, or parked on App.PendingDialString otherwise.
					if (App.Current.MainWindow == null)
					{
						App.Current.MainWindow = App.Current.Windows.Cast<Window>().FirstOrDefault();
					}
					if (App.Current.MainWindow != null)
					{
						App.Current.MainWindow.FlashWindowEx();
						App.Current.Activate();
					}
					if (CoreServicesModel.LoggedIn == true)
					{
						CallServicesModel.StartCall(dialString, DialSource.VideophoneProtocol, "");
					}
					else
					{
						App.Current.PendingDialString = dialString;
					}
				});
		}

		private static void ConferenceManager_VrsCallNotAllowed()
		{
			// Both dial refusals go through ShowError, so an identical message already on screen
			// is not shown twice.
			string format = Localize.GetString(LocalizationNames.VisitDPNSorgNonVP);
            ShowError(Localize.GetString(LocalizationNames.UnableToDial), format);
		}

        private static void OnCallCannotBeDialed()
        {
            string message = Localize.GetString(LocalizationNames.CannotDialFilteredNumber);
            ShowError(Localize.GetString(LocalizationNames.UnableToDialShort), message);
        }

		#endregion Constructor

		#region Restart / Relaunch / Autoupdate

		private static void ProcessMyPhoneInviteRequest()
		{
			// Posted to the dispatcher, and the pending invite is checked again when it runs,
			// because a group change or sign-out may have cleared it in between.
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  if (UnprocessedMyPhoneGroupInviteInfo == null)
											  return null;

										  // Any earlier invitation window is closed before the new
										  // one opens, so only one invitation is on screen.
										  if (_myPhoneReceiveInvitationWindow != null)
											  _myPhoneReceiveInvitationWindow.Close();

										  _myPhoneReceiveInvitationWindow = new MyPhoneReceiveInvitationWindow(UnprocessedMyPhoneGroupInviteInfo);
										  WindowUtils.CenterOnMainWindow(_myPhoneReceiveInvitationWindow);

										  // The invite is consumed before the modal loop starts,
										  // so a pending-notification check during or after the
										  // dialog does not show it again.
										  UnprocessedMyPhoneGroupInviteInfo = null;

										  // Closing the invitation gives queued removed or created
										  // notices their chance to appear.
										  _myPhoneReceiveInvitationWindow.Closed += (c, b) => CheckPendingMyPhoneNotifications();

										  _myPhoneReceiveInvitationWindow.ShowDialog();
										  return null;
									  }), null);
		}

		private static void ProcessMyPhoneRemovedNotification()
		{
			// Both flags are cleared first. After the removed notice is dismissed, the app signs
			// in again with the current local number and pin to reload the account without the
			// group.
			BeginInvoke(() =>
			{
				_unprocessedMyPhoneRemovedNotification = false;
				_myPhoneAutomaticLoginRemovedFromGroup = false;

				if (_myPhoneRemovedWindow != null)
					_myPhoneRemovedWindow.Close();

				_myPhoneRemovedWindow = new MyPhoneRemovedWindow();
				WindowUtils.CenterOnMainWindow(_myPhoneRemovedWindow);
				_myPhoneRemovedWindow.ShowDialog();
				_myPhoneRemovedWindow = null;

				CoreService.Login(CoreService.AccountInfo.LocalNumber, CoreService.Pin);
			});
		}

		private static void ProcessMyPhoneGroupCreatedByCIRNotification()
		{
			// Re-posts itself when called off the UI thread; on the UI thread it runs inline and
			// blocks in the modal notice.
			if (IsInvokeRequired)
			{
				BeginInvoke(ProcessMyPhoneGroupCreatedByCIRNotification);
				return;
			}

			// Showing the group-created notice closes any other MyPhone window and drops any
			// pending invite first. It then marks and starts the automatic re-login that
			// ReceivedAllUserSettings completes.
			_unprocessedMyPhoneGroupCreatedByCIRNotification = false;

			// Any other MyPhone window is closed and the pending invite dropped, since the new
			// group replaces them.
			if (_myPhoneGroupCreatedByCIRWindow != null)
				_myPhoneGroupCreatedByCIRWindow.Close();

			if (_myPhoneReceiveInvitationWindow != null)
				_myPhoneReceiveInvitationWindow.Close();

			if (_myPhoneRemovedWindow != null)
				_myPhoneRemovedWindow.Close();

			UnprocessedMyPhoneGroupInviteInfo = null;

			_myPhoneGroupCreatedByCIRWindow = new MyPhoneGroupCreatedWindow();
			WindowUtils.CenterOnMainWindow(_myPhoneGroupCreatedByCIRWindow);
			_myPhoneGroupCreatedByCIRWindow.ShowDialog();
			_myPhoneGroupCreatedByCIRWindow = null;

			// Raised after the notice closes and before Login, so
			// CoreServicesModel_AnnounceReceivedAllUserSettings for that login switches the
			// settings page and closes the wait dialog.
			_myPhoneAutomaticLoginGroupCreatedByCIR = true;
			CoreService.Login(CoreService.AccountInfo.LocalNumber, CoreService.Pin);
			CheckPendingMyPhoneNotifications();
		}

        private static void ProcessPendingRestart()
        {
            // The lock plus isRestarting start only one restart; isRestarting is never lowered
            // here, so later calls do nothing.
            lock (restartLock)
            {
                if (!isRestarting)
                {
                    isRestarting = true;

                    Task.Factory.StartNew(() =>
                    {
                        // Waits 5000 ms on a thread-pool thread; Restart then posts the real work
                        // to the dispatcher.
                        System.Threading.Thread.Sleep(5000);
                        Restart();
                    });
                }
            }
        }

		/// <summary>
		/// Handle the Power Mode Changed event to detect when we are going into
		/// sleep or awake states.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
		{
			// Resume rebuilds video capture with the current privacy setting and re-registers
			// device changes; Suspend undoes both, stops any SignMail recording and hangs up every
			// call.
			switch (e.Mode)
			{
				case Microsoft.Win32.PowerModes.Resume:
					VideoCaptureManager.Instance.Initialize(CallServicesModel.VideoPrivacy);
					App.Current.RegisterDeviceChange();
					break;
				case Microsoft.Win32.PowerModes.Suspend:
					App.Current.UnregisterDeviceChange();
					VideoCaptureManager.Instance.Shutdown();

					// Passing true makes an off-thread caller wait until the recording window is
					// closed, before the calls are hung up.
					CloseSignMailRecordWindow(true); // Interrupt a SignMail record operation, since it might be stuck recording and the computer is going to sleep...

					CallServicesModel.HangupAllCalls();

					break;
			}
		}

		private static void SystemEvents_SessionChanged(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
		{
			switch (e.Reason)
			{
				case Microsoft.Win32.SessionSwitchReason.SessionLock:

					// On lock the current privacy is saved and privacy is forced on. For example,
					// privacy off before lock saves false and turns it on.
					CallServicesModel.VideoPrivacyPreLockState = ConferenceManager.GetVideoPrivacy();
					CallServicesModel.SetLocalVideoPrivacy(true);

					break;
				case Microsoft.Win32.SessionSwitchReason.SessionUnlock:

					// On unlock the saved value is restored only when one exists and differs from
					// now: saved false against current true restores false, while saved true
					// against current true changes nothing. The saved value is always cleared.
					if (CallServicesModel.VideoPrivacyPreLockState.HasValue && CallServicesModel.VideoPrivacyPreLockState != CallServicesModel.VideoPrivacy)
					{
						CallServicesModel.SetLocalVideoPrivacy(CallServicesModel.VideoPrivacyPreLockState.Value);
					}
					CallServicesModel.VideoPrivacyPreLockState = null;

					break;
			}
		}

		/// <summary>
		/// Restart the app
		/// </summary>
		public static void Restart()
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  // The current pin is stored as the restart password
										  // before App.Restart; Initialize clears it again after a
										  // successful cached sign-in.
										  LoginHelpers.RestartPassword = CoreService.Pin;
										  App.Current.Restart();
										  return null;
									  }), null);
		}

		#endregion Restart / Relaunch / Autoupdate

		#region Shutdown

		/// <summary>
		/// Handle any global shutdown that's required.
		/// </summary>
		public static void Shutdown()
		{
			// Detaches the handlers Initialize attached, then shuts down the presenters and
			// services.
			Microsoft.Win32.SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
			Microsoft.Win32.SystemEvents.SessionSwitch -= SystemEvents_SessionChanged;

			CallServicesModel.AnnounceIncomingCall -= CallServicesModel_AnnounceIncomingCall;
			CallServicesModel.AnnounceCallTerminated -= CallServicesModel_AnnounceCallTerminated;
			CallServicesModel.AnnounceCallEnded -= CallServicesModel_AnnounceCallEnded;

			Call.CallConnecting -= ShowVideoCallWindow;
			Call.CallDialing -= ShowVideoCallWindow;
			ConferenceManager.VrsCallNotAllowed -= ConferenceManager_VrsCallNotAllowed;
			ConferenceManager.CallCannotBeDialed -= OnCallCannotBeDialed;

			CoreService.UserAccountInfoReceived -= CoreService_UserAccountInfoReceived;
			ConferenceManager.SelfCertificationRequired -= ConferenceManager_SelfCertificationRequired;
			ConferenceManager.SignMailMessageSendFailed -= ConferenceManager_SignMailMessageSendFailed;
			ConferenceManager.IsCoreConnectedChanged -= OnIsCoreConnectedChanged;
			ConferenceManager.RemoteMailBoxFull -= OnRemoteMailBoxFull;
			UserAuthorization.Authorized -= OnUserAuthorized;
			CoreServicesModel.AnnounceReceivedAllUserSettings -= CoreServicesModel_AnnounceReceivedAllUserSettings;
			CoreServicesModel.AnnounceCannotDetermineWhichLogin -= CoreServicesModel_AnnounceCannotDetermineWhichLogin;
			CoreServicesModel.AnnounceMyPhoneDisplayModeChanged -= CoreServicesModel_AnnounceMyPhoneDisplayModeChanged;
			CoreServicesModel.AnnounceMyPhoneGroupCreateError -= CoreServicesModel_AnnounceMyPhoneGroupCreateError;
			CoreServicesModel.AnnounceMyPhoneGroupCredentialsUpdateError -= CoreServicesModel_AnnounceMyPhoneGroupCredentialsUpdateError;
			CoreServicesModel.AnnounceMyPhoneGroupCredentialsValidated -= CoreServicesModel_AnnounceMyPhoneGroupCredentialsValidated;
			CoreServicesModel.AnnounceMyPhoneGroupCredentialsValidateError -= CoreServicesModel_AnnounceMyPhoneGroupCredentialsValidateError;
			CoreServicesModel.AnnounceMyPhoneGroupInfoChanged -= CoreServicesModel_AnnounceMyPhoneGroupInfoChanged;
			CoreServicesModel.AnnounceMyPhoneGroupInviteAcceptError -= CoreServicesModel_AnnounceMyPhoneGroupInviteAcceptError;
			CoreServicesModel.AnnounceMyPhoneGroupInviteInfoReceived -= CoreServicesModel_AnnounceMyPhoneGroupInviteInfoReceived;
			CoreServicesModel.AnnounceMyPhoneGroupItemAdded -= CoreServicesModel_AnnounceMyPhoneGroupItemAdded;
			CoreServicesModel.AnnounceMyPhoneGroupItemAddError -= CoreServicesModel_AnnounceMyPhoneGroupItemAddError;
			CoreServicesModel.AnnounceMyPhoneGroupItemDeleted -= CoreServicesModel_AnnounceMyPhoneGroupItemDeleted;
			CoreServicesModel.AnnounceMyPhoneGroupItemDeleteError -= CoreServicesModel_AnnounceMyPhoneGroupItemDeleteError;
			CoreServicesModel.AnnounceMyPhoneGroupItemEdited -= CoreServicesModel_AnnounceMyPhoneGroupItemEdited;
			CoreServicesModel.AnnounceMyPhoneGroupItemEditError -= CoreServicesModel_AnnounceMyPhoneGroupItemEditError;
			CoreServicesModel.AnnounceMyPhoneGroupRemoved -= CoreServicesModel_AnnounceMyPhoneGroupRemoved;
			CoreService.RingGroupCreated -= OnMyPhoneGroupCreated;
			CoreService.OfflineModeSaveError -= OnOfflineModeSaveError;
			VideoPhoneEngine.Instance.Favorites.FavoriteError -= OnFavoriteError;

			// Greeting properties are removed on exit only when no password is remembered for the
			// last user.
			if (string.IsNullOrEmpty(LoginHelpers.LastUserPassword))
				ClearSensitivePropertyTableValues();
			DialogPresenter.ShutdownAll();

			if (toastPresenter != null)
			{
				toastPresenter.Shutdown();
				toastPresenter = null;
			}

			// Services stop after the dialogs and toasts. CloseWait only posts its work, and the
			// call window reference is dropped without closing the window.
			ContactPhotoManager.Instance.Shutdown();
			MessageServicesModel.Shutdown();
			CallServicesModel.Shutdown();
			CoreServicesModel.Shutdown();
			StateNotifyServiceModel.Shutdown();
			Common.ScreenSaver.BlockScreensaverStop();
			VideoCaptureFrameManager.Shutdown();
			CloseWait();
			_videoCallWindow = null;
		}

		#endregion Shutdown

		#region Settings

		public static void OnSettingsWindowClosed()
		{
			// Clearing the reference makes the next CreateSettingsWindow build a fresh window.
			_settingsWindow = null;
		}

		public static async void ShowSettings()
		{
			// Re-posts itself off the UI thread, records the tab in telemetry, then opens settings
			// only when core is connected or answers an online check.
			if (IsInvokeRequired)
			{
				BeginInvoke(ShowSettings);
				return;
			}

			TelemetryManager.Instance.MainTabSelected("Settings");
			if (ConferenceManager.IsCoreConnected)
			{
				// A null window, as returned by CreateSettingsWindow when there is no account info
				// or in Hearing mode, means nothing opens.
				var window = CreateSettingsWindow();
				if (window != null)
				{
					try
					{
						window.ShowDialog();
					}
					catch (System.Reflection.TargetParameterCountException) { }
				}
			}
			else
			{
				CoreRequest coreRequest = new CoreRequest();
				bool isOnline = false;
				using (WaitCursor.Show())
				{
					// The await sits inside the using block, so the wait cursor shows for the
					// whole online check and is removed before any window or message appears.
					isOnline = await coreRequest.IsCoreOnline();
				}
				if (isOnline)
				{
					var window = CreateSettingsWindow();
					if (window != null)
					{
						try
						{
							window.ShowDialog();
						}
						catch (System.Reflection.TargetParameterCountException) { }
					}
				}
				else
				{
					// With core offline, the same offline error used for failed saves is shown
					// instead of the settings.
					OnOfflineModeSaveError();
				}
			}
		}

		private static SettingsWindow CreateSettingsWindow()
		{
			// Only creation and centering are inside this check, so an existing settings window is
			// returned as-is even when there is no account info or the mode is Hearing.
			if (CoreService.AccountInfo != null && EnabledUserSettingsVM.Instance.UserInterfaceMode != InterfaceMode.Hearing)
			{
				if (_settingsWindow == null)
					_settingsWindow = new SettingsWindow();

				WindowUtils.CenterOnMainWindow(_settingsWindow);
			}

			return _settingsWindow;
		}

		public static void ShowSignMailGreetingSettings(bool synchronous = false)
		{
			// With synchronous set, an off-thread caller uses Invoke and waits until the modal
			// settings window opened here is closed; otherwise it is posted.
			if (IsInvokeRequired)
			{
				if (synchronous)
					Invoke(new Action<bool>(ShowSignMailGreetingSettings), synchronous);
				else
					BeginInvoke(new Action<bool>(ShowSignMailGreetingSettings), synchronous);
				return;
			}

			// With no settings window open, a new one opens on the SignMail page as a modal
			// dialog; an open one only switches page.
			if (_settingsWindow == null)
			{
				var window = CreateSettingsWindow();
				if (window != null)
				{
					window.navigateToSignMailButton();
					window.ShowDialog();
				}
			}
			else
			{
				_settingsWindow.navigateToSignMailButton();
			}
		}

		public static void ShowPersonalSettings()
		{
			if (IsInvokeRequired)
			{
				BeginInvoke(ShowPersonalSettings);
				return;
			}

			// Same pattern as the SignMail page: open on the personal page, or switch the open
			// window to it.
			if (_settingsWindow == null)
			{
				var window = CreateSettingsWindow();
				if (window != null)
				{
					window.navigateToPersonalButton();
					window.ShowDialog();
				}
			}
			else
			{
				_settingsWindow.navigateToPersonalButton();
			}
		}

		public static void ShowContactPhotoSettings(bool synchronous = false)
		{
			if (IsInvokeRequired)
			{
				if (synchronous)
					Invoke(new Action<bool>(ShowContactPhotoSettings), synchronous);
				else
					BeginInvoke(new Action<bool>(ShowContactPhotoSettings), synchronous);
				return;
			}

			// Same pattern again, targeting the change-photo page.
			if (_settingsWindow == null)
			{
				var window = CreateSettingsWindow();
				if (window != null)
				{
					window.navigateToChangePhotoButton();
					window.ShowDialog();
				}
			}
			else
			{
				_settingsWindow.navigateToChangePhotoButton();
			}
		}

		#endregion Settings

		#region MyPhone

		public static void ShowMyPhonePhoneInfo(RingGroupInfo editInfo)
		{
			// The MyPhone dialogs here are posted at Normal priority, owned by the settings window
			// and centered on it, and block the dispatcher callback until closed.
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  MyPhonePhoneInfoWindow window = new MyPhonePhoneInfoWindow(editInfo);
										  window.SetOwner(_settingsWindow);
										  window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
										  window.ShowDialog();
										  return null;
									  }), null);
		}

		public static void ShowMyPhoneRemovePhone(RingGroupInfo editInfo)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  MyPhoneRemovePhoneWindow window = new MyPhoneRemovePhoneWindow(editInfo);
										  window.SetOwner(_settingsWindow);
										  window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
										  window.ShowDialog();
										  return null;
									  }), null);
		}

		/// <summary>
		/// If we are in the middle of a "Change My Phone Password" operation, use the MyPhonePasswordUpdateWindow instead...
		/// </summary>
		/// <param name="myPhoneNumber"></param>
		public static void ShowMyPhonePasswordValidate(string myPhoneNumber)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  // The modal validate window opens for the given number
										  // whatever operation is in progress; its result arrives
										  // later through the credentials-validated or
										  // validate-error events.
										  MyPhonePasswordValidateWindow window = new MyPhonePasswordValidateWindow(myPhoneNumber);
										  window.SetOwner(_settingsWindow);
										  window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
										  window.ShowDialog();
										  return null;
									  }), null);
		}

		#endregion MyPhone

		#region ChangeUserAccountInformation

		/// <summary>
		/// Starts the pop-up to change a user's pin number as part of the change user account information settings procedure.
		/// </summary>
		public static void ShowAccountInformationChangePassword()
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  // An earlier window is closed only when it is the active
										  // window; the field then points at the new window until
										  // its modal loop ends.
										  if (_accountInformationChangePasswordWindow != null && _accountInformationChangePasswordWindow.IsActive)
										  {
											  _accountInformationChangePasswordWindow.Close();
											  _accountInformationChangePasswordWindow = null;
										  }
										  // The field stays set while the dialog is up, so
										  // IsMyPhoneNotificationWindowShowing holds back MyPhone
										  // notices meanwhile.
										  _accountInformationChangePasswordWindow = new AccountInfoChangePasswordWindow();
										  _accountInformationChangePasswordWindow.SetOwner(_settingsWindow);
										  _accountInformationChangePasswordWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
										  _accountInformationChangePasswordWindow.ShowDialog();
										  _accountInformationChangePasswordWindow = null;
										  return null;
									  }), null);
		}

		#endregion ChangeUserAccountInformation

		#region ChangePassword

		/// <summary>
		/// Starts the pop-up to change a user's pin number as part of the change password settings procedure.
		/// </summary>
		public static void ShowChangePassword()
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  if (changePasswordWindow != null && changePasswordWindow.IsActive)
										  {
											  changePasswordWindow.Close();
											  changePasswordWindow = null;
										  }
										  changePasswordWindow = new ChangePasswordWindow();
										  // The view model gets the window itself and is disposed
										  // from the Closing handler, so it is released however
										  // the dialog is closed.
										  ChangePasswordVM ViewModel = new ChangePasswordVM(changePasswordWindow);
										  changePasswordWindow.SetOwner(_settingsWindow);
										  changePasswordWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
										  changePasswordWindow.DataContext = ViewModel;
										  changePasswordWindow.Closing += delegate (object sender, CancelEventArgs args)
										  {
											  ViewModel.Dispose();
										  };
										  changePasswordWindow.ShowDialog();
										  // The field is cleared after ShowDialog returns, so
										  // IsChangePasswordWindowShowing is true only while the
										  // dialog is open.
										  changePasswordWindow = null;
										  return null;
									  }), null);
		}

		#endregion ChangePassword

		#region CallTransfer

		/// <summary>
		/// Opens the call transfer window as a popup dialog.
		/// </summary>
		internal static void ShowCallTransfer(Call call)
		{
			// Re-posts itself with the call when needed; a transfer window already open makes this
			// a no-op.
			if (IsInvokeRequired)
			{
				BeginInvoke(ShowCallTransfer, call);
				return;
			}

			if (callTransferWindow == null)
			{
				callTransferWindow = new CallTransferWindow();
				// The window starts at its minimum size, centered on the main window but owned by
				// the call window.
				callTransferWindow.Width = callTransferWindow.MinWidth;
				callTransferWindow.Height = callTransferWindow.MinHeight;
				CallTransferWindowVM viewModel = new CallTransferWindowVM(call);
				// The view model's CloseRequested closes the window through
				// CloseCallTransferWindow, which marshals to the UI thread.
				viewModel.CloseRequested += CloseCallTransferWindow;
				callTransferWindow.DataContext = viewModel;

				WindowUtils.CenterOnMainWindow(callTransferWindow);
				callTransferWindow.SetOwner(_videoCallWindow);
				callTransferWindow.Closed += CallTransferWindowClosed;
				callTransferWindow.ShowDialog();
				// The view model is disposed after the modal loop ends; CallTransferWindowClosed
				// has already reset the field by then.
				viewModel.Dispose();
				viewModel = null;
			}
		}

		internal static void ShowAddCall()
		{
			if (IsInvokeRequired)
			{
				BeginInvoke(ShowAddCall);
				return;
			}

			if (addCallWindow == null)
			{
				// Add-call needs an open call window as owner and uses the active call; without
				// one, only a one-time telemetry trace is recorded.
				if (_videoCallWindow != null)
				{

					addCallWindow = new AddCallWindow();
					addCallWindow.Width = addCallWindow.MinWidth;
					addCallWindow.Height = addCallWindow.MinHeight;
					AddCallWindowVM viewModel = new AddCallWindowVM(CallServicesModel.ActiveCall);
					viewModel.CloseRequested += CloseAddCallWindow;
					addCallWindow.DataContext = viewModel;

					WindowUtils.CenterOnMainWindow(addCallWindow);
					addCallWindow.SetOwner(_videoCallWindow);
					addCallWindow.Closed += AddCallWindowClosed;
					addCallWindow.ShowDialog();
					viewModel.Dispose();
					viewModel = null;

					// Focus returns to the call window once the add-call dialog closes.
					_videoCallWindow.Focus();
				}
				else
				{
					TelemetryManager.Instance.TraceOnce("ShowAddCall null check failed");
				}

			}
		}

		private static void CallTransferWindowClosed(object sender, EventArgs e)
		{
			callTransferWindow = null;
			// Re-enables the main window at the native window level when the transfer window
			// closes.
			WindowUtils.SetNativeEnabled(MainWindowPresenter.MainWindow, true);
		}

		internal static void CloseCallTransferWindow()
		{
			if (IsInvokeRequired)
			{
				BeginInvoke(CloseCallTransferWindow);
				return;
			}

			if (callTransferWindow != null)
				callTransferWindow.Close();
		}

		private static void AddCallWindowClosed(object sender, EventArgs e)
		{
			addCallWindow = null;
			// Mirrors CallTransferWindowClosed for the add-call window.
			WindowUtils.SetNativeEnabled(MainWindowPresenter.MainWindow, true);
		}

		private static void CloseAddCallWindow()
		{
			if (IsInvokeRequired)
			{
				BeginInvoke(CloseAddCallWindow);
				return;
			}

			if (addCallWindow != null)
				addCallWindow.Close();
		}

		#endregion CallTransfer

		#region StoreCallListEntries

		public static async Task<bool> AddBlocked(CallListItemVM originalItem)
		{
			// The (Other) case should never be hit, as the client doesn't allow editing the (Other) entry.
			if (originalItem != null)
			{
				// The name comes from the linked contact's display name when there is one,
				// otherwise from the item itself; an empty name puts the localized "this caller"
				// text into the confirmation.
				string name = originalItem.ContactRepresentative != null
					? originalItem.ContactRepresentative.DisplayName
					: originalItem.DisplayName;

				//Prompt user to continue if VP number is missing

				string confirmationText1 = Localize.GetString(LocalizationNames.SavePhoneNumberConfirmation);
				string confirmationText2 = Localize.GetString(LocalizationNames.ThisCaller);

				// For example, an empty name formats SavePhoneNumberConfirmation with the
				// ThisCaller text; "Ann" formats it with "Ann".
				string confirmationMessage = string.Format(confirmationText1, (name.Length > 0 ? name : confirmationText2));
				string confirmationTitle = Localize.GetString(LocalizationNames.VpNumberNotFound);

				// Declining the confirmation, like a null item, returns false without saving
				// anything.
				if (await MessageBoxEx.ShowConfirmation(confirmationMessage, confirmationTitle))
				{
					// The entry either needs a name or VRS number, first check if the entry exists.
					if (originalItem.ItemId != 0 && originalItem.CallType == CallListType.Contact)
					{
						// Get a copy of the underlying item so we can remove the item from the history
						// and base the new item off it.
						CallListItem underlyingItem = originalItem.ModelCopy();

						// Loop through each contact number for the entry.
						foreach (ContactPhoneNumber contactNumber in underlyingItem.ContactPhoneNumbers)
						{
							CallListItem newItem = new CallListItem();
							newItem.Name = name;
							newItem.DialString = TextUtilities.FormatDialStringForCore(contactNumber.DialString);
							newItem.ItemId = 0; // We're creating a new item, so reset the item ID to prevent an overwrite.
							newItem.Type = CallListType.Blocked;

							// A failed save ends the loop and returns false; numbers blocked
							// before the failure stay blocked.
							if (!await CallListManager.Instance.BlockedCallers.SaveAndShowBlockedItem(newItem))
							{
								return false;
							}
						}
					}
					else
					{
						CallListItem newItem = new CallListItem();
						newItem.Name = name;
						newItem.DialString = TextUtilities.FormatDialStringForCore(originalItem.GetDefaultDialString());
						newItem.ItemId = 0; // We're creating a new item, so reset the item ID to prevent an overwrite.
						newItem.Type = CallListType.Blocked;

						if (!await CallListManager.Instance.BlockedCallers.SaveAndShowBlockedItem(newItem))
						{
							return false;
						}
					}

					// True only after every blocked entry was saved.
					return true;
				}
			}

			return false;
		}

		public static void AddContact(CallListItem originalItem)
		{
			// Using PhoneNumberType.VP as the default phonenumber type, as this is
			// used when adding a contact via DialString; ie from the Dial In button,
			// where the first string is always a VP number.
			AddContact(originalItem, PhoneNumberType.VP);
		}

		public static async void AddContact(CallListItem originalItem, PhoneNumberType phoneNumberType)
		{
			// The (Other) entry should never be hit, as the client doesn't allow editing the (Other) entry.
			if (originalItem != null)
			{
				// The new contact gets the original's default dial string under the given number
				// type and the original's name.
				CallListItem newItem = new CallListItem();

				newItem.ItemId = 0; // Prevent an item overwrite.
				newItem.PhoneNumberSet(phoneNumberType, originalItem.GetDefaultDialString());
				newItem.InAddressBook = true;
				newItem.Name = originalItem.Name;

				// When both name and company name are blank, the formatted dial string becomes the
				// name, so the contact is never saved without a label.
				if (string.IsNullOrWhiteSpace(newItem.Name))
				{
					if (string.IsNullOrWhiteSpace(newItem.CompanyName))
					{
						newItem.Name = TextUtilities.FormatDialString(originalItem.DialString);
					}
				}
				newItem.Type = CallListType.Contact;

				// Contact List limit
				if (CallListManager.Instance.ContactList.ItemCount >= CoreServicesModel.ContactLimit)
				{
					// At or above the contact limit nothing is saved; the user only sees the limit
					// error.
					string contactLimitMessage = Localize.GetString(LocalizationNames.ContactListFull);

					await MessageBoxEx.ShowError(Localize.GetString(LocalizationNames.UnableToAddContactToAddressBook),
												  contactLimitMessage);
				}
				else
				{
					// The handler is attached before saving so core's add notification opens the
					// new contact's details; the handler detaches itself on first use.
					CoreService.ContactItemAdd += CoreService_ContactItemAdd;
					await SaveCallListItem(newItem);
				}
			}
		}

		/// <summary>
		/// Called when core reports that a contact was added; shows the details of the new contact.
		/// </summary>
		/// <param name="itemId"></param>
		private static void CoreService_ContactItemAdd(string itemId)
		{
			// Re-posts itself with the id, detaches itself, fetches the contact from core and
			// opens its details in the main window.
			if (IsInvokeRequired)
			{
				BeginInvoke(CoreService_ContactItemAdd, itemId);
				return;
			}

			CoreService.ContactItemAdd -= CoreService_ContactItemAdd;

			CallListItem newItem = CoreService.GetContact(itemId);

			// The list lookup is cast with as, so a result of another type reaches
			// ShowContactDetails as null.
			ContactVM contactItemVM = CallListManager.Instance.ContactList.GetCallListItem(newItem) as ContactVM;

			MainWindowPresenter.MainWindowVM.ShowContactDetails(contactItemVM);
		}

		public static async void DeleteCallListItem(CallListItem item, string name)
		{
			// Verify that the item exists.
			if (item != null)
			{
				string blockedMessage = Localize.GetString(LocalizationNames.UnblockThisCaller);
				string contactMessage = Localize.GetString(LocalizationNames.RemoveFromContactsQuestion);

				// Blocked entries get the unblock title; anything else gets the
				// remove-from-contacts title.
				string confirmationText = item.Type == CallListType.Blocked
					? blockedMessage
					: contactMessage;

				string confirmationName1 = Localize.GetString(LocalizationNames.RemoveFromContactListConfirmation);
				string confirmationName2 = Localize.GetString(LocalizationNames.ThisCaller);
				string confirmationName3 = Localize.GetString(LocalizationNames.RemoveFromContactList);

				// Blocked entries use the name, or the localized "this caller" text when the name
				// is empty; contacts use the name as given. Both strings are formatted, but only
				// one is shown.
				string confirmationDialogName = string.Format(confirmationName1, name.Length > 0 ? name : confirmationName2);
				string confirmationDialogContact = string.Format(confirmationName3, name);

				string confirmationMessage = item.Type == CallListType.Blocked
					? confirmationDialogName
					: confirmationDialogContact;

				// If the item exists, prompt the user and delete it.
				if (item.ItemId > 0 && await MessageBoxEx.ShowConfirmation(confirmationMessage, confirmationText))
				{
					CoreServicesModel.DeleteCallListItem(item);

					// Clear the details window if we are removing a contact.
					if (item.Type != CallListType.Blocked)
						MainWindowPresenter.MainWindowVM.ClearDetailsPanel();
				}
			}
		}

		#region StorePortion

		/// <summary>
		/// Method used to store the sent Blocked or Contact list item. Internally checks for item duplication,
		/// and then updates or generates the list item in the cache via the appropriate CallListManager list.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public static async Task<bool> SaveCallListItem(CallListItem item)
		{
            // Delegates with warnings shown.
            return await SaveCallListItem(item, false);
		}


        public static async Task<bool> SaveCallListItem(CallListItem item, bool supressPhonebookWarning)
        {
            // Blocked Caller List limit handling
            if (item.Type == CallListType.Blocked)
            {
                if (!CoreServicesModel.CanBlock(item))
                {
                    // The suppress flag only hides the error box; the save is refused either way.
                    if (!supressPhonebookWarning)
                    {
                        string companyName = Localize.GetString(LocalizationNames.CallerInfo);
                        ShowError(Localize.GetString(LocalizationNames.NotPossibleToBlockThisNumber), companyName);
                    }
                    return false;
                }

                // A duplicate blocked entry is not saved again. Its details are shown even when
                // the warning is suppressed, and the method returns false.
                BlockListItemVM BlockedItem = CallListManager.Instance.BlockedCallers.GetDuplicateBlockedItem(item);

                // Item already in Blocked list,  so update, don't add to contacts.
                if (BlockedItem != null)
                {
                    if (!supressPhonebookWarning)
                    {
                        string yes = Localize.GetString(LocalizationNames.MessageBoxYes);
                        await MessageBoxEx.Show(Localize.GetString(LocalizationNames.CallerAlreadyBlocked), yes);
                    }

                    MainWindowPresenter.MainWindowVM.ShowBlockedContactDetails(BlockedItem);
                    return false;
                }
            }

            // Contact limit handling
            else if (item.Type == CallListType.Contact)
            {
                // A contact whose number is already blocked is refused with a message that the
                // suppress flag does not hide.
                BlockListItemVM BlockedItem = CallListManager.Instance.BlockedCallers.GetDuplicateBlockedItem(item);

                if (BlockedItem != null)
                {
                    string yesBlocked = Localize.GetString(LocalizationNames.Yes);

                    await MessageBoxEx.Show(Localize.GetString(LocalizationNames.CallerIsInBlockedList),
                                          yesBlocked);

                    MainWindowPresenter.MainWindowVM.ShowBlockedContactDetails(BlockedItem);
                    return false;
                }

                PhonebookContactVM ContactItem = CallListManager.Instance.ContactList.GetDuplicateContactItem(item);

                string yes = Localize.GetString(LocalizationNames.Yes);
                string cancelContactMessge = Localize.GetString(LocalizationNames.CancelModifyContact);

                // If a contact with the same name already exists, procede with the prompt.
                if (ContactItem != null
                    && !await MessageBoxEx.ShowConfirmation(cancelContactMessge, yes))
                {
                    MainWindowPresenter.MainWindowVM.ShowContactDetails(ContactItem);
                    return false;
                }
            }

            // If all the checks clear, save the item.
            return CoreServicesModel.SaveCallListItem(item, true);
        }
		#endregion StorePortion


		#endregion StoreCallListEntries

		#region WaitDialog

		/// <summary>
		/// Update the wait dialog with the given text
		/// </summary>
		/// <param name="text"></param>
		private static void UpdateWaitDialog(string text)
		{
			// Only changes the text of an open wait dialog; it never opens one.
			if (IsInvokeRequired)
			{
				BeginInvoke(UpdateWaitDialog, text);
				return;
			}

			if (_waitDialog != null)
				_waitDialog.SetWaitText(text);
		}

		public static void ShowWaitDebug(string text)
		{
			// Opens the wait dialog only in debug mode, with cleanClose false.
			if (PropertyManager.IsDebugMode)
				ShowWait(text, false);
		}

		/// <summary>
		/// Show the wait dialog with the given text.
		/// </summary>
		/// <param name="text"></param>
		public static void ShowWait(string text, bool cleanClose)
		{
			// Off the UI thread this only posts itself and returns at once. On the UI thread it
			// blocks in the wait dialog's modal loop until CloseWait closes it.
			if (IsInvokeRequired)
			{
				BeginInvoke(ShowWait, text, cleanClose);
				return;
			}

			if (_waitDialog == null)
			{
				try
				{
					// The field is set before ShowDialog, so calls made during the modal loop take
					// the update branch and CloseWait can find the dialog.
					_waitDialog = new Wait();
					_waitDialog.CleanClose = cleanClose;
					_waitDialog.SetWaitText(text);
					_waitDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					_waitDialog.ShowDialog();
				}
				catch
				{ }
			}
			else
			{
				// An open dialog just takes the new text and CleanClose value.
				_waitDialog.CleanClose = cleanClose;
				_waitDialog.SetWaitText(text);
			}

		}

		public static bool IsWaitShowing
		{
			get { return _waitDialog != null; }
		}

		/// <summary>
		/// Close the wait dialog if it is open.
		/// </summary>
		public static void CloseWait()
		{
			// Always posts, even from the UI thread, so the dialog closes after the work already
			// queued. CleanClose is set before Close, and a missing dialog makes this do nothing.
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  if (_waitDialog != null)
										  {
											  _waitDialog.CleanClose = true;
											  _waitDialog.Close();
											  _waitDialog = null;
										  }
										  return null;
									  }), null);
		}

		#endregion WaitDialog 		

		private static void CoreService_UserAccountInfoReceived(UserAccountInfo userAccountInfo)
		{
			// The account display is refreshed from CoreServicesModel.UserAccountInfo; the event's
			// own argument is not used.
			_userAccountInfoReceived = true;
			UpdateUserAccountInfo(CoreServicesModel.UserAccountInfo);
		}

		private static void ConferenceManager_SelfCertificationRequired(Call call)
		{
			// The agreement dialog is modal and owned by the main window: Accepted continues
			// dialing, while Rejected and Dismissed hang up. CloseRequested closes the window.
			BeginInvoke(new Action<Call>(x =>
			{
				AgreementWindow window = new AgreementWindow();
				window.Owner = MainWindowPresenter.MainWindow;
				window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

				SelfCertificationAgreementVM viewModel = new SelfCertificationAgreementVM();
				viewModel.AgreementTitle = Localize.GetString(LocalizationNames.SelfCertHeader);
				viewModel.AgreementText = Localize.GetString(LocalizationNames.SelfCert);
				viewModel.Accepted += () => call.ContinueDial();
				viewModel.Rejected += () => call.BeginHangUp();
				viewModel.Dismissed += () => call.BeginHangUp();
				viewModel.CloseRequested += window.Close;
				window.DataContext = viewModel;
				window.ShowDialog();
			}), call);
		}

		#region Login

		#region UserAccountInfo

		/// <summary>
		/// Update the logged in text.
		/// </summary>
		public static void UpdateUserAccountInfo(UserAccountInfo userAccountInfo)
		{
			// Posted to the dispatcher. Core is told whether the account is in a MyPhone group
			// first, even when userAccountInfo is null.
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  // Let Core know if we're in a MyPhone (Ring) Group
										  CoreService.LocalUserSettingChanged("IsInMyPhoneGroup", CoreServicesModel.IsUserAccountInMyPhoneGroup());

										  if (userAccountInfo != null)
										  {
											  if (MainWindowPresenter.MainWindowVM != null)
												  MainWindowPresenter.MainWindowVM.UpdateUser(userAccountInfo);
										  }

										  // Once info is present and the main window is shown, the
										  // first pass of a sign-in runs the USB warning. The wait
										  // dialog closes unless an automatic MyPhone re-login
										  // still needs it open.
										  if (userAccountInfo != null && MainWindowPresenter.Shown)
										  {
											  if (_initializedAfterSignIn == false)
											  {
												  _initializedAfterSignIn = true;
												  DisplayUSBDriverWarning();
											  }

											  // If we are doing an automatic change of our MyPhone/Ring Group, we don't want to show the Group settings window first, and then close it...
											  if (!_myPhoneAutomaticLoginRemovedFromGroup && !_myPhoneAutomaticLoginGroupCreatedByCIR)
												  CloseWait();
										  }

										  // If we default to SecureMode for Agent Mode, override the point pref values and set it to Secure.
										  if (EnabledUserSettingsVM.Instance.IsAgentInterfaceMode && PropertyManager.SecureCallMode.Value != SecureCallMode.Secure)
										  {
											  PropertyManager.SecureCallMode.Value = SecureCallMode.Secure;
											  ConferenceManager.SetSecureCallMode(SecureCallMode.Secure);
										  }

										  return null;
									  }), null);
		}

		public static async void DisplayUSBDriverWarning()
		{
			// Only an exact match of the capture device name with "USB Video Device" and an
			// enabled preference show the warning. Ticking "don't show again" turns the preference
			// off: checked gives false.
			if (LocalDevicePreferences.VideoCaptureDeviceName == "USB Video Device" &&
			    CoreServicesModel.ShowUSBDriverWarning)
			{
				await MessageBoxEx.ShowWithCheckbox(Localize.GetString(LocalizationNames.UsbVideoWarning));

				CoreServicesModel.ShowUSBDriverWarning = !MessageBoxEx.DontShowAgainCheckboxChecked;
			}
		}

		#endregion UserAccountInfo

		public static void RedirectCall(Call redirectedCall)
		{
			// The token source is cancelled when the redirected call disconnects, and the token
			// goes to the confirmation prompt.
			CancellationTokenSource cancellationToken = new CancellationTokenSource();
			redirectedCall.Disconnected += cancellationToken.Cancel;

			// pc might be redirected, but web will be allowed to change upon redirect, so dial string might have changed already

			Dispatcher.InvokeAsync(async () =>
			{
				// The prompt shows the formatted new dial string. Yes continues dialing to it, and
				// any other result hangs up.
				string confirmationMessage = string.Format(Localize.GetString(LocalizationNames.CallRedirectMessage),
															TextUtilities.FormatDialString(redirectedCall.NewDialString));
				string confirmationTitle = Localize.GetString(LocalizationNames.CallRedirect);

				if (await MessageBoxEx.ShowConfirmation(confirmationMessage, confirmationTitle, cancellationToken.Token))
					redirectedCall.ContinueDial();
				else
					redirectedCall.BeginHangUp();
			});
		}

		public static async void OnIsCoreConnectedChanged(bool isCoreConnected)
		{
			// When the login window is waiting and core is now disconnected, the wait and login
			// windows close and a message appears. The login window then reopens; its Closed
			// handler has reset _userLogin, so IsSignInAllowed lets it through.
			if (_userLogin != null && IsWaitShowing && ConferenceManager.IsCoreConnected == false)
			{
				CloseWait();
				CloseUserLoginWindow(true);

				string result = Localize.GetString(LocalizationNames.CoreConnectionResult);
				string logInResult = Localize.GetString(LocalizationNames.LogInResult);

				await MessageBoxEx.Show(result, logInResult);

				ShowLoginWindow();
			}
			else
			{
				// Otherwise the connection text only updates an open wait dialog.
				UpdateWaitDialog(Localize.GetString(LocalizationNames.CoreConnectionResult));
			}
		}

		/// <summary>
		/// Invoked when signing out. Closes any open calls and windows of the signed in user.
		/// </summary>
		public static async Task<bool> SignOut()
		{
			// At most one of the three call prompts appears, checked in order: two calls, one
			// call, then an incoming or outgoing call that is not a SignMail recording. Declining
			// returns false with nothing changed.
			if (CallServicesModel.InTwoCalls)
			{
				string hangUpMessage = Localize.GetString(LocalizationNames.HangUpTwoCallsSignOutLogout);
				string title = Localize.GetString(LocalizationNames.Disconnecting);

				if (await HangUpConfirmation.ShowConfirmation(hangUpMessage, title))
				{
					CallServicesModel.HangupAllCalls();
				}
				else
				{
					return false;
				}
			}
			else if (CallServicesModel.InACall)
			{
				string hangUpMessage = Localize.GetString(LocalizationNames.HangUpCallSingOutLogout);
				string title = Localize.GetString(LocalizationNames.Disconnecting);

				if (await HangUpConfirmation.ShowConfirmation(hangUpMessage, title))
				{
					CallServicesModel.HangupAllCalls();
				}
				else
				{
					return false;
				}
			}
			else if (CallServicesModel.IncomingCall != null || (CallServicesModel.OutGoingCall != null && !CallServicesModel.RecordingSignMail))
			{					
				string hangUpMessage = Localize.GetString(LocalizationNames.HangUpIncomingCallSignOutLogout);
				string title = Localize.GetString(LocalizationNames.IncomingCall);

				if (await HangUpConfirmation.ShowConfirmation(hangUpMessage, title))
				{
					CallServicesModel.HangupAllCalls();
				}
				else
				{
					return false;
				}
			}

			// A SignMail recording is asked about separately after the call prompts, so the user
			// may be asked twice. Confirming force-closes the recording window and the message
			// viewer.
			if (CallServicesModel.RecordingSignMail)
			{
				string hangUpMessage = Localize.GetString(LocalizationNames.HangUpWhileRecordingSignMailLogout);
				string title = Localize.GetString(LocalizationNames.ThereIsAnActiveCall);

				if (await HangUpConfirmation.ShowConfirmation(hangUpMessage, title))
				{
					if (_signMailWindow != null)
					{
						_signMailWindow.ForceClose();
						MessageViewer.Close();
						_signMailWindow = null;
					}
				}
				else
				{
					return false;
				}
			}

			// From here sign-out can no longer be declined: windows close, pending MyPhone state
			// is dropped and the session is torn down.
			CloseSignMailGreetingRecordWindow();  

			CloseProfilePhotoWindow();
			CloseChangePasswordWindow();
			CloseAccountInformationWindow();

			DialogPresenter.SignoutAll();

			if (_myPhoneReceiveInvitationWindow != null)
				_myPhoneReceiveInvitationWindow.Close();

			// Pending MyPhone notices are discarded so none appears after sign-out.
			UnprocessedMyPhoneGroupInviteInfo = null;

			if (_myPhoneRemovedWindow != null)
				_myPhoneRemovedWindow.Close();
			_unprocessedMyPhoneRemovedNotification = false;

			if (_myPhoneGroupCreatedByCIRWindow != null)
				_myPhoneGroupCreatedByCIRWindow.Close();

            if (savedTextEditor != null)
            {
                savedTextEditor.Close();
            }

			_unprocessedMyPhoneGroupCreatedByCIRNotification = false;

			// The phone user ID is blanked and the greeting properties removed before the forced
			// save, so neither is kept for the next session.
			PropertyManager.PhoneUserID.Value = "";
			ClearSensitivePropertyTableValues();
			PropertyManager.ForceSave();

			PhonebookContactVM.Clear();

			CoreServicesModel.SignOut();
			ContactPhotoManager.Instance.Unintialize();
			// AllowClose lets the main window close once sign-out has finished.
			var window = MainWindowPresenter.MainWindow;
			if (window != null)
				window.AllowClose = true;

			return true;
		}

		public static void CloseSignMailRecordWindow(bool synchronous = false)
		{
			// Off the UI thread, synchronous selects Invoke, which waits for the close, instead of
			// BeginInvoke.
			if (IsInvokeRequired)
			{
				if (synchronous)
					Invoke(new Action<bool>(CloseSignMailRecordWindow), synchronous);
				else
					BeginInvoke(new Action<bool>(CloseSignMailRecordWindow), synchronous);
				return;
			}

			// ForceClose is used, and the field is cleared right after.
			if (_signMailWindow != null)
			{
				_signMailWindow.ForceClose();
				_signMailWindow = null;
			}
		}

		private static void CloseIncomingCallWindow(bool synchronous = false)
		{
			if (IsInvokeRequired)
			{
				if (synchronous)
					Invoke(new Action<bool>(CloseIncomingCallWindow), synchronous);
				else
					BeginInvoke(new Action<bool>(CloseIncomingCallWindow), synchronous);
				return;
			}

			if (_incomingCallWindow != null)
			{
				// Closes with true, while ShowVideoCallWindow closes the same window with false
				// when the call window takes over.
				_incomingCallWindow.Close(true);
				_incomingCallWindow = null;
			}
		}

		#region Signed In

		/// <summary>
		/// Invoked when signing in.
		/// </summary>
		private static void OnUserAuthorized()
		{
			// LDAP contacts are set up and all user settings requested before the UI part; the
			// answer arrives as CoreServicesModel_AnnounceReceivedAllUserSettings.
			CallListManager.Instance.LdapContacts.Setup();

			CoreService.GetAllUserSettings();

			PropertyManager.HasSuccessfulLogin.Value = true;

			// The failed-login record is cleared because this sign-in succeeded.
			LoginHelpers.FailedUserLogin = string.Empty;

			BeginInvoke(() =>
				{
					// The UI part saves the login window's user info, requests a heartbeat and may
					// show the low disk space warning.
					if (_userLogin != null)
						_userLogin.WriteUserInfo();
					ConferenceManager.RequestHeartbeat();
					if (PropertyManager.ShowLowDiskSpaceWarning.Value)
						ViewModels.LowDiskSpaceWarning.LowDiskSpaceWarningVM.LowDiskSpaceWarning();
				});
		}

		/// <summary>
		/// Finish up in the signed in state...
		/// </summary>
		private static void CoreServicesModel_AnnounceReceivedAllUserSettings()
		{
            // Machine data is logged on the raising thread; everything else is posted to the
            // dispatcher.
            MachineDataLogic.LogMachineData();
            Common.AppUtils.DebugOutput("CoreServicesModel_AnnounceReceivedAllUserSettings()   CoreServicesModel_AnnounceReceivedAllUserSettings()   CoreServicesModel_AnnounceReceivedAllUserSettings()");
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  // The account display is refreshed only if account info
										  // arrived during this sign-in.
										  if (_userAccountInfoReceived)
										  {
											  UpdateUserAccountInfo(CoreServicesModel.UserAccountInfo);
										  }

										  // The main window reappears unless restricted dialogs,
										  // the CIR dismissable dialog or tray mode keep it
										  // hidden.
										  if (!DialogPresenter.AnyAppRestrictedItemsDisplaying() &&
										      !CallCirDismissablePresenter.Instance.IsCurrentlyDisplayed &&
										      !isHiddenInTray)
										  {
											  MainWindowPresenter.UnhideMainWindow();
										  }
										  
										  if (_settingsWindow != null)
											  _settingsWindow.UpdateAccountSettingsVM();

										  // Handle automatic login after member added/removed notification...
										  if (_myPhoneAutomaticLoginGroupCreatedByCIR)
										  {
											  // After the automatic re-login, the settings window
											  // moves to the MyPhone page only if it is showing
											  // the create-group panel, and the wait dialog
											  // closes.
											  _myPhoneAutomaticLoginGroupCreatedByCIR = false;

											  if (_settingsWindow != null && _settingsWindow._settingsPanel.Child == _settingsWindow._myPhoneCreateGroupSettingsPanel)
												  _settingsWindow.navigateToMyPhoneButton();

											  CloseWait();
										  }
										  if (_myPhoneAutomaticLoginRemovedFromGroup)
										  {
											  // The same handling for re-login after removal,
											  // checked against the group settings panel.
											  _myPhoneAutomaticLoginRemovedFromGroup = false;

											  if (_settingsWindow != null && _settingsWindow._settingsPanel.Child == _settingsWindow._myPhoneGroupSettingsPanel)
												  _settingsWindow.navigateToMyPhoneButton();

											  CloseWait();
										  }
										  // Dialog presenters are told about the sign-in after the
										  // MyPhone handling, and the Settings command's
										  // can-execute state is refreshed.
										  DialogPresenter.SignInAll();

										  if (MainWindowPresenter.MainWindowVM != null)
											  MainWindowPresenter.MainWindowVM.SettingsCommand.RaiseCanExecuteChanged();

										  return null;
									  }), null);
		}


		/// <summary>
		/// We are not part of a ring group, but more than one VideoPhone number is linked to our email address.
		/// So we must prompt the user about which one to log in as.
		/// </summary>
		/// <param name="infoList"></param>
		public static void CoreServicesModel_AnnounceCannotDetermineWhichLogin(List<RingGroupInfo> infoList)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  // The lock is held on the UI thread during the modal
										  // dialog, and Monitor is re-entrant on one thread, so
										  // the null check of _selectLoginAccountDialog is what
										  // stops a nested second dialog.
										  lock (typeof(SelectLoginAccountDialog))
										  {
											  if (_selectLoginAccountDialog != null)
												  return null;

											  CloseWait();

											  if (_userLogin != null)
												  _userLogin.WriteUserInfo();

											  _selectLoginAccountDialog = new SelectLoginAccountDialog(infoList);
											  // The main window stays hidden while the user picks
											  // an account.
											  MainWindowPresenter.HideMainWindow();

											  WindowUtils.CenterOnMainWindow(_selectLoginAccountDialog);

											  // A confirmed choice signs in as that number and
											  // unhides the main window; cancelling puts the login
											  // window back to not-logged-in.
											  if (_selectLoginAccountDialog.ShowDialog() == true && _selectLoginAccountDialog.SelectedAccount != null)
											  {
												  string loginAsNumber = _selectLoginAccountDialog.SelectedAccount.LocalNumber;
												  _selectLoginAccountDialog = null;
												  CoreServicesModel.SignInAs(loginAsNumber);
												  MainWindowPresenter.UnhideMainWindow();
											  }
											  else
											  {
												  _selectLoginAccountDialog = null;
												  if (_userLogin != null)
													  _userLogin.SetState_NotLoggedIn();
											  }
										  }

										  return null;
									  }), null);
		}

		public static void UpdateUserInterfaceMode(InterfaceMode userInterfaceMode)
		{
			if (IsInvokeRequired)
			{
				// Re-posts itself with the mode when needed, then reloads contacts through
				// CoreServicesModel.GetContacts.
				BeginInvoke(UpdateUserInterfaceMode, userInterfaceMode);
				return;
			}

			// Get the users contacts based on their user interface mode.
			CoreServicesModel.GetContacts();
		}

		#endregion Signed In

		private static void ClearSensitivePropertyTableValues()
		{
			// Removes the stored greeting text, greeting preference and greeting type; used by
			// SignOut and by Shutdown when no password is remembered.
			PropertyManager.RemoveProperty("GreetingText");
			PropertyManager.GreetingPreference.Remove();
			PropertyManager.RemoveProperty("PersonalGreetingType");
		}

		#endregion Login

		#region ShowDialogs

		/// <summary>
		/// Show a generic error message
		/// </summary>
		/// <param name="message"></param>
		public static void ShowError(string message)
		{
			// Uses the video call error title by default.
			var title = Localize.GetString(LocalizationNames.VideoCallErrorTitle);
			ShowError(message, title);
		}

		/// <summary>
		/// Show a generic error message.
		/// </summary>
		/// <param name="message"></param>
		public static async void ShowError(string message, string caption)
		{
			// Only a repeat of the text already on screen is suppressed. For example: A shows,
			// then B shows and CurrentErrorMessage becomes B; when A closes it becomes empty, so a
			// second B could still appear.
			if (CurrentErrorMessage != message)
			{
				CurrentErrorMessage = message;
				await MessageBoxEx.ShowError(message, caption);
				CurrentErrorMessage = string.Empty;
			}
		}

		public static Window GetApplicationMainWindow()
		{
			// Returns null when no application object exists.
			if (App.Current == null)
				return null;

			return App.Current.MainWindow;
		}

		/// <summary>
		/// Get the WindowInteropHelper of the currently running dialog.
		/// </summary>
		/// <returns>Calling dialog's WindowInteropHelper</returns>
		public static WindowInteropHelper CurrentHandle()
		{
			// Returns the first window only.
			return App.Current.Windows.OfType<Window>().Where(w => w != null && w.IsLoaded)
				.Select(w => new { w, h = new WindowInteropHelper(w) })
				.Where(a => a.h.Handle != IntPtr.Zero).Select(a => a.h).FirstOrDefault();
		}

		public static async void ShowMessage(string message)
		{
			// Uses the localized Message title.
			string title = Localize.GetString(LocalizationNames.Message);

			await MessageBoxEx.Show(message, title);
		}

		public static async void ShowMessage(string message, string caption)
		{
			// Awaits the box without using its result.
			Task<MessageBoxResult> result = MessageBoxEx.Show(message, caption);
			await result;
		}

		/// <summary>
		/// Updates the a physical light connected to the PC to reflect the status SignMailMessages.
		/// </summary>
		public static void UpdateMessageUSBLight()
		{
		    // A null main window view model makes the comparison false, so nothing changes. With
		    // the SignMail panel not selected, the LED is on when the newest SignMail is later
		    // than the last time one was viewed.
		    if (MainWindowPresenter.MainWindowVM?.SignMailPanel.IsSelected == false)
		    {
		        USBLightControl.SetMessageLED((MessageServicesModel.MostRecentSignMailTime >
		                                       PropertyManager.LastSignMailViewTime.Value));
		    }
			
		}

		#endregion ShowDialogs

		#region ShowWindows

		#region Player

		public static void ShowSignMail(MessageListItemVM messageListItem, MessageUrl messageUrl)
		{
			// Re-posts itself with both arguments off the UI thread.
			if (IsInvokeRequired)
			{
				BeginInvoke(new Action<MessageListItemVM, MessageUrl>(ShowSignMail), messageListItem, messageUrl);
				return;
			}

			// A new player opens non-modally. In high contrast mode its controls do not auto-hide.
			if (signMailPlayerWindow == null)
			{
				signMailPlayerWindow = new SignMailPlayerWindow
				{
					MessageListItem = messageListItem,
					MessageUrl = messageUrl
				};
				signMailPlayerWindow.VideoPlayer.VideoSourceUri = new Uri(messageUrl.Url);
				signMailPlayerWindow.VideoPlayer.AutoHideControls = !App.Current.HighContrast;

				// Resumes only before the end: a pause at 30 s of a 60 s message resumes at 30 s,
				// while a pause at 60 s leaves both Duration and PausePoint unset and starts from
				// the beginning.
				if (messageListItem.PausePoint.TotalSeconds < messageListItem.MessageLength)
				{
					signMailPlayerWindow.Duration = TimeSpan.FromSeconds(messageListItem.MessageLength);
					signMailPlayerWindow.PausePoint = messageListItem.PausePoint;
				}

				signMailPlayerWindow.Closed += OnSignMailPlayerWindowClosed;

				WindowUtils.CenterOnMainWindow(signMailPlayerWindow);
				signMailPlayerWindow.Show();
			}
			else
			{
				// An open player is reused. Its source changes only when the URL differs, and the
				// pause point is applied without the end-of-message check.
				signMailPlayerWindow.MessageListItem = messageListItem;
				signMailPlayerWindow.MessageUrl = messageUrl;

				if (signMailPlayerWindow.VideoPlayer.VideoSourceUri.OriginalString != messageUrl.Url)
					signMailPlayerWindow.VideoPlayer.VideoSourceUri = new Uri(messageUrl.Url);
				signMailPlayerWindow.VideoPlayer.AutoHideControls = !App.Current.HighContrast;

				if (messageListItem != null)
				{
					signMailPlayerWindow.PausePoint = messageListItem.PausePoint;
				}

				signMailPlayerWindow.Activate();
			}

			// Both handlers are removed before one is added, so reusing the window never stacks
			// handlers. HEVC URLs get the fallback retry, and any other URL gets the error
			// handler.
			signMailPlayerWindow.MediaFailed -= HEVC_MediaFailed;
			signMailPlayerWindow.MediaFailed -= VideoPlayerWindow_MediaFailed;
			if (SignMailExtensions.IsHEVC(messageUrl))
			{
				signMailPlayerWindow.MediaFailed += HEVC_MediaFailed;
			}
			else
			{
				signMailPlayerWindow.MediaFailed += VideoPlayerWindow_MediaFailed;
			}

			// Remove-then-add keeps one subscription, so deleting the message closes the player
			// once.
			messageListItem.Removing -= signMailPlayerWindow.Close;
			messageListItem.Removing += signMailPlayerWindow.Close;
		}

		internal static void OnSignMailPlayerWindowClosed(object sender, EventArgs e)
		{
			// Detaches the handlers and saves the pause point and view ID to both the list item
			// and its model, then sends the pause point to the message service.
			if (sender is SignMailPlayerWindow)
			{
				SignMailPlayerWindow window = sender as SignMailPlayerWindow;

				window.Closed -= OnSignMailPlayerWindowClosed;
				window.VideoPlayer.MediaFailed -= VideoPlayerWindow_MediaFailed;
				window.MessageListItem.Removing -= window.Close;
				window.MessageListItem.PausePoint = window.PausePoint;
				window.MessageListItem.Model.PausePoint = window.PausePoint;
				window.MessageListItem.Model.ViewID = window.MessageUrl.ViewID;
				MessageService.UpdatePausePoint(window.MessageListItem.Model);
			}

			// Cleared whatever the sender was, so the next ShowSignMail builds a new player.
			signMailPlayerWindow = null;
		}

		internal static void PauseSignMailPlayerWindow()
		{
			if (signMailPlayerWindow != null)
			{
				// Only stops playback; the window stays open.
				signMailPlayerWindow.IsPlaying = false;
			}
		}

		public static bool IsVideoPlayerWindowShowing
		{
			// Looks only at the slot windows, not at the SignMail player.
			get { return videoPlayerWindows.Any(x => x != null); }
		}

		public static void ShowVideoPlayerWindow(string url, int windowIndex, MessageListItem messageListItem = null, MessageUrl messageUrl = null)
		{
			// Re-posts itself through ShowVideoPlayerWindowDelegate with all four arguments.
			if (IsInvokeRequired)
			{
				BeginInvoke(new ShowVideoPlayerWindowDelegate(ShowVideoPlayerWindow), url, windowIndex, messageListItem, messageUrl);
				return;
			}

			// Need to pass in the source type here.
			// PausePoint can currently be passed from Sign Mail, Call History
			// Mail Box and Playlist does not have a PausePoint and defaults to each
			// message starting at the beginning.

			if (videoPlayerWindows[windowIndex] == null)
			{
				TimeSpan pausePoint = TimeSpan.Zero;

				if (messageListItem != null)
				{
					// As with SignMail, a stored pause point is used only when it falls before the
					// end of the message; otherwise playback starts at zero.
					if (messageListItem.PausePoint.TotalSeconds < messageListItem.MessageLength)
					{
						pausePoint = messageListItem.PausePoint;
					}
				}

				videoPlayerWindows[windowIndex] = new VideoPlayerWindow
				{
					PausePoint = pausePoint,
					VideoSourceUri = new Uri(url)
				};

				videoPlayerWindows[windowIndex].AutoHideControls = !App.Current.HighContrast;

				if (messageUrl != null)
				{
					videoPlayerWindows[windowIndex].ViewID = messageUrl.ViewID;
				}

				// Video information is attached only for Call items, see SetVideoInformation.
				SetVideoInformation(videoPlayerWindows[windowIndex], messageListItem);

				videoPlayerWindows[windowIndex].MediaFailed += VideoPlayerWindow_MediaFailed;
				videoPlayerWindows[windowIndex].Closed += OnVideoPlayerWindowClosed;

				WindowUtils.CenterOnMainWindow(videoPlayerWindows[windowIndex]);
				videoPlayerWindows[windowIndex].Show();
			}
			else
			{
				if (messageListItem != null)
				{
					videoPlayerWindows[windowIndex].PausePoint = messageListItem.PausePoint;
				}

				// When the Video Center slot switches to a different URL, the old video is first
				// reported as ended. Its length is taken from the attached info, or 0 without it,
				// which reports "Undefined".
				if (videoPlayerWindows[windowIndex].VideoSourceUri.OriginalString != url)
				{
					if (windowIndex == VIDEO_CENTER_WINDOW_INDEX)
					{
						int messageLength = 0;

						VideoInformationVM videoInformation = videoPlayerWindows[windowIndex].VideoInformation as VideoInformationVM;
						if (videoInformation != null)
						{
							messageLength = videoInformation.MessageListItem.MessageLength;
						}

						ReportVideoCenterVideoEnded(videoPlayerWindows[windowIndex], messageLength);
						TelemetryManager.Instance.VideoCenterUsage("Player URL Changed", messageListItem != null ? messageListItem.ItemId.ToString() : null);
					}

					// A different URL replaces the source; the same URL keeps the current video.
					videoPlayerWindows[windowIndex].VideoSourceUri = new Uri(url);
				}

				videoPlayerWindows[windowIndex].AutoHideControls = !App.Current.HighContrast;
				SetVideoInformation(videoPlayerWindows[windowIndex], messageListItem);

				if (messageUrl != null)
				{
					videoPlayerWindows[windowIndex].ViewID = messageUrl.ViewID;
				}

				videoPlayerWindows[windowIndex].Activate();
			}
		}

		private static void SetVideoInformation(VideoPlayerWindow window, MessageListItem messageListItem)
		{
			// Other item types leave any previous VideoInformation on the window in place.
			if (messageListItem != null && messageListItem.ItemType == MessageListItemType.Call)
			{
				window.VideoInformation = new VideoInformationVM(messageListItem);
			}
		}

		private static void HEVC_MediaFailed(object sender, RoutedEventArgs e)
		{
			if (signMailPlayerWindow != null)
			{
				// HEVC is turned off for the whole process, then the same message is shown again
				// with a URL rebuilt for that setting. The URL differs, so the open player
				// switches source; if IsHEVC no longer matches it, the error handler is attached
				// instead of this one.
				AllowHEVC = false;
				signMailPlayerWindow.MediaFailed -= HEVC_MediaFailed;
				MessageUrl reconfiguredMessageUrl = signMailPlayerWindow.MessageListItem.GetMessageUrl(AllowHEVC);
				ShowSignMail(signMailPlayerWindow.MessageListItem, reconfiguredMessageUrl);
			}
		}

		private static void VideoPlayerWindow_MediaFailed(object sender, RoutedEventArgs e)
		{
			// Re-posts itself as a RoutedEventHandler with sender and arguments.
			if (IsInvokeRequired)
			{
				BeginInvoke(new RoutedEventHandler(VideoPlayerWindow_MediaFailed), sender, e);
				return;
			}

			ShowError(Localize.GetString(LocalizationNames.SignMailNotAvailable));

			// The failing source is found only when the sender is a VideoPlayerUC; otherwise just
			// the error box appears.
			var mediaElement = (sender as VideoPlayerUC)?.MediaElement;
			if (mediaElement != null)
			{
				// Every slot window and the SignMail player playing the failed source are closed.
				foreach (var videoPlayerWindow in videoPlayerWindows.Where(x => x?.VideoSourceUri == mediaElement.Source))
				{
					CloseVideoPlayerWindow(videoPlayerWindow);
				}

				if (signMailPlayerWindow?.VideoPlayer.VideoSourceUri == mediaElement.Source)
				{
					signMailPlayerWindow.Close();
				}
			}
		}

		internal static SavedTextEditorVM ShowSavedTextEditorWindow()
		{
			// Single instance: a new editor opens non-modally at a fixed 500×350 size, or the open
			// one is activated.
			if (savedTextEditor == null)
			{
				SavedTextEditorVM savedTextEditorVM = new SavedTextEditorVM();
				ConfirmCancelWindowVM<SavedTextEditorVM> viewModel = new ConfirmCancelWindowVM<SavedTextEditorVM>(savedTextEditorVM);
				savedTextEditor = new ConfirmCancelWindow
				{
					Title = Localize.GetString(LocalizationNames.SavedTextEditorHeader),
					Height = 350,
					Width = 500,
				};
				savedTextEditorVM.CloseRequested += savedTextEditor.Close;
				savedTextEditor.DataContext = viewModel;
				savedTextEditor.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				savedTextEditor.Closed += (a, b) => SavedTextEditorClosed();
				savedTextEditor.Show();
			}
			else
			{
				savedTextEditor.Activate();
			}

			// Either way, the inner editor view model comes from the window's DataContext, so
			// callers always get the view model of the window on screen.
			return ((ConfirmCancelWindowVM<SavedTextEditorVM>)savedTextEditor.DataContext).ConfirmCancelVM;
		}

		private static void SavedTextEditorClosed()
		{
			savedTextEditor = null;
		}

		internal static SelectContactVM ShowSelectContactWindow()
		{
			if (selectContactWindow == null)
			{
				// Same single-instance pattern as the text editor, with its own title, size and
				// confirm button.
				SelectContactVM selectContactVM = new SelectContactVM();
				ConfirmCancelWindowVM<SelectContactVM> viewModel = new ConfirmCancelWindowVM<SelectContactVM>(selectContactVM);
				selectContactWindow = new ConfirmCancelWindow
				{
					Title = Localize.GetString(LocalizationNames.SelectContactHeader),
					Height = 500,
					Width = 400,
					ConfirmText = Localize.GetString(LocalizationNames.SelectContactOkay),
					ConfirmIcon = IconTypes.IconDialView
				};
				selectContactVM.CloseRequested += selectContactWindow.Close;
				selectContactWindow.DataContext = viewModel;
				selectContactWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				selectContactWindow.Closed += (a, b) => SelectContactWindowClosed();
				selectContactWindow.Show();
			}
			else
			{
				selectContactWindow.Activate();
			}

			return ((ConfirmCancelWindowVM<SelectContactVM>)selectContactWindow.DataContext).ConfirmCancelVM;
		}

		internal static void CloseSelectContactWindow()
		{
			// Re-posts itself; closing fires the Closed handler, which clears the field.
			if (IsInvokeRequired)
			{
				BeginInvoke(CloseSelectContactWindow);
				return;
			}

			if (selectContactWindow != null)
				selectContactWindow.Close();
		}

		private static void SelectContactWindowClosed()
		{
			selectContactWindow = null;
		}

		public static void CloseVideoPlayerWindow(VideoPlayerWindow window)
		{
			if (IsInvokeRequired)
			{
				BeginInvoke(new Action<VideoPlayerWindow>(CloseVideoPlayerWindow), window);
				return;
			}

			// Close raises OnVideoPlayerWindowClosed, which frees the window's slot.
			if (window != null)
			{
				window.Close();
				window = null;
			}
		}

		public static void CloseAllVideoPlayerWindows()
		{
			if (IsInvokeRequired)
			{
				BeginInvoke(CloseAllVideoPlayerWindows);
				return;
			}

			// Each slot goes through CloseVideoPlayerWindow; empty slots pass null and are skipped
			// there.
			for (var index = 0; index < videoPlayerWindows.Length; ++index)
			{
				CloseVideoPlayerWindow(videoPlayerWindows[index]);
			}
		}

		internal static void OnVideoPlayerWindowClosed(object sender, EventArgs e)
		{
			((VideoPlayerWindow)sender).MediaFailed -= VideoPlayerWindow_MediaFailed;

			// Only the slot holding the sender is handled; a window that is in no slot just loses
			// its MediaFailed handler.
			for (int index = 0; index < videoPlayerWindows.Length; index++)
				if (videoPlayerWindows[index] == sender)
				{
					// Only windows with Call video information report Video Center telemetry in
					// slot 0 and send their pause point and view ID to the message service.
					if (videoPlayerWindows[index].VideoInformation is VideoInformationVM)
					{
						VideoInformationVM videoInformation = (VideoInformationVM)videoPlayerWindows[index].VideoInformation;

						if (index == VIDEO_CENTER_WINDOW_INDEX)
						{
							ReportVideoCenterVideoEnded(videoPlayerWindows[index], videoInformation.MessageListItem.MessageLength);
						}

						videoInformation.MessageListItem.PausePoint = videoPlayerWindows[index].PausePoint;
						videoInformation.MessageListItem.ViewID = videoPlayerWindows[index].ViewID;
						MessageService.UpdatePausePoint(videoInformation.MessageListItem);
					}

					videoPlayerWindows[index] = null;
				}
		}

		private static void ReportVideoCenterVideoEnded(VideoPlayerWindow window, int messageLengthSeconds)
		{
			// Holds seconds watched until the division: a pause at 45 s of 90 s gives 0.5, shown
			// as 50 % with P0. A video played to the end counts its full length, giving 1.0, or
			// 100 %.
			double percentWatched = window.PausePoint.TotalSeconds;

			if (window.PlayedToEnd)
			{
				percentWatched = messageLengthSeconds;
			}

			// A zero length reports "Undefined" and returns before any division by zero.
			if (messageLengthSeconds == 0)
			{
				TelemetryManager.Instance.VideoCenterUsage("Stopped", "Undefined");
				return;
			}

			// Rounding to one decimal reports in ten percent steps: 41 s of 90 s gives 0.46,
			// rounded to 0.5, or 50 %.
			double percentWatchedCalc = Math.Round(percentWatched / messageLengthSeconds, 1);

			TelemetryManager.Instance.VideoCenterUsage("Stopped", percentWatchedCalc.ToString("P0"));
		}

		public static void ShowSignMailGreetingPreviewVideo(string url1, string url2)
		{
			// Posted to the dispatcher: any open preview is closed and a new player is shown
			// modally in the preview slot, owned by the settings window. The slot is cleared after
			// the dialog ends.
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  if (videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX] != null)
											  CloseVideoPlayerWindow(videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX]);

										  // The player's URL is url1 with a downloadSpeed query
										  // parameter joined by '&'.
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX] = new VideoPlayerWindow
										  {
											  VideoSourceUri = new Uri(url1 + "&downloadSpeed=1536000"),
										  };

										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].AutoHideControls = !App.Current.HighContrast;

										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].Closed += OnVideoPlayerWindowClosed;
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].SetOwner(_settingsWindow);
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].WindowStartupLocation = WindowStartupLocation.CenterOwner;
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].ShowDialog();
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX] = null;
										  return null;
									  }),
								  null);
		}

		internal static void ShowSignMailGreetingPreviewVideo(string url1, string url2, string greetingText)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  if (videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX] != null)
											  CloseVideoPlayerWindow(videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX]);

										  // Adds the greeting text over the video and shows
										  // playback errors inside the player with the greeting
										  // failure text.
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX] = new VideoPlayerWindow
										  {
											  VideoSourceUri = new Uri(url1 + "&downloadSpeed=1536000"),
											  Text = greetingText,
											  DisplayErrorsLocally = true,
											  MediaFailedErrorMessage = Localize.GetString(LocalizationNames.GreetingMessageFailure)
										  };
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].AutoHideControls = !App.Current.HighContrast;
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].Closed += OnVideoPlayerWindowClosed;
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].SetOwner(_settingsWindow);
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].WindowStartupLocation = WindowStartupLocation.CenterOwner;
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].ShowDialog();
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX] = null;
										  return null;
									  }), null);
		}

		public static void ShowSignMailGreetingPreviewTextOnly(string text)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  if (videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX] != null)
											  CloseVideoPlayerWindow(videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX]);

										  // A text-only preview: no video source, no video and no
										  // controls, just the greeting text.
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX] = new VideoPlayerWindow
										  {
											  IsVideoDisplayed = false,
											  AreControlsDisplayed = false,
											  Text = text,
										  };
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].AutoHideControls = !App.Current.HighContrast;
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].Closed += OnVideoPlayerWindowClosed;
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].SetOwner(_settingsWindow);
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].WindowStartupLocation = WindowStartupLocation.CenterOwner;
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX].ShowDialog();
										  videoPlayerWindows[SIGN_MAIL_PREVIEW_WINDOW_INDEX] = null;
										  return null;
									  }), null);
		}

		#endregion Player

		#region IncomingCall

		private static void CallServicesModel_AnnounceIncomingCall(Call call)
		{
			// Re-posts itself with the call off the UI thread; the screensaver is blocked and open
			// video players are paused before anything else.
			if (IsInvokeRequired)
			{
				BeginInvoke(new Action<Call>(CallServicesModel_AnnounceIncomingCall), call);
				return;
			}

			Common.ScreenSaver.BlockScreensaverStart();

			if (IsVideoPlayerWindowShowing)
			{
				PauseVideoPlayer();
			}

			// With no active call, the app is activated and, under the lock and only if no
			// incoming window exists, the active dialog presenter is re-queued and greeting
			// recording stops.
			if (CallServicesModel.ActiveCall == null)
			{
				App.Current.Activate();
				lock (IncomingCallLock)
					if (_incomingCallWindow == null)
					{
						DialogPresenter.ReEnqueueActivePresenter();
						CloseSignMailGreetingRecordWindow(true);
						// CreatedCirCallSession and CimNotificationReceived states get no incoming
						// window. The window is also skipped when the mode prefers VRCL control
						// and VRCL is connected.
						if (call.State != CallState.CreatedCirCallSession && call.State != CallState.CimNotificationReceived)
							if (!EnabledUserSettingsVM.Instance.InterfaceModePrefersVrclControl || ConferenceManager.VRCLIsConnected != true)
							{
								// The incoming window is modal and the lock stays held during it.
								// ShowVideoCallWindow also runs on this thread, and Monitor is
								// re-entrant, so it can still take the lock from inside the modal
								// loop and close the window.
								_incomingCallWindow = new IncomingCallWindow(new IncomingCallWindowVM(call));
								WindowUtils.CenterOnMainWindow(_incomingCallWindow);
								_incomingCallWindow.ShowDialog();
							}
					}
			}
			else if (_videoCallWindow != null)
			{
				// During a call, a second call shows a call-waiting alert. If the call window is
				// minimized, privacy changes are blocked while the app activates, then allowed
				// again.
				_videoCallWindow.displayCallWaitingAlert(call);
				if (_videoCallWindow.WindowState == WindowState.Minimized)
					_videoCallWindow.DoNotAllowVideoPrivacyChanges = true;

				App.Current.Activate();
                _videoCallWindow.DoNotAllowVideoPrivacyChanges = false;
			}
		}

		internal static void ActivateIncomingCallWindow()
		{
			if (IsInvokeRequired)
			{
				// Uses synchronous Invoke, so the caller waits until the activation has run.
				Invoke(new Action(ActivateIncomingCallWindow));
				return;
			}

			if (_incomingCallWindow != null)
			{
				App.Current.Activate();
			}
		}

		#endregion IncomingCall

		#region CallWindow

		public static void CallServicesModel_AnnounceCallTerminated()
		{
			// Re-posts itself; listeners are told before the call window reference is dropped.
			if (IsInvokeRequired)
			{
				BeginInvoke(CallServicesModel_AnnounceCallTerminated);
				return;
			}

			if (AnnounceCallTerminated != null)
			{
				AnnounceCallTerminated();
			}

			_videoCallWindow = null;
			Common.ScreenSaver.BlockScreensaverStop();
			// With the call gone, pending MyPhone notices may appear and a pending restart may be
			// scheduled.
			CheckPendingMyPhoneNotifications();

			if (pendingRestart)
				ProcessPendingRestart();

		}

		public static void ShowCallControls()
		{
			if (_videoCallWindow != null)
				_videoCallWindow.ShowControls();
		}

		private static void CallServicesModel_AnnounceCallEnded(bool wasActiveCall)
		{
			// Posted rather than run inline. Like the terminated path it checks pending notices
			// and a pending restart; isRestarting keeps the restart to one.
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  if (AnnounceCallEnded != null)
											  AnnounceCallEnded(wasActiveCall);

										  CheckPendingMyPhoneNotifications();

										  if (pendingRestart)
											  ProcessPendingRestart();

										  return null;
									  }), null);
		}

		#endregion CallWindow

		#region MyPhone

		/// <summary>
		/// Called when the display mode of the member device changes.
		/// </summary>
		/// <param name="displayMode"></param>
		private static void CoreServicesModel_AnnounceMyPhoneDisplayModeChanged(RingGroupDisplayMode displayMode)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  // The group panel is refreshed only while the settings
										  // window is open and account info exists.
										  if (_settingsWindow != null && CoreServicesModel.UserAccountInfo != null)
											  _settingsWindow._myPhoneGroupSettingsPanel.updateControl(CoreServicesModel.UserAccountInfo, CoreServicesModel.RingGroupItemsGet());

										  return null;
									  }), null);
		}

		private static void CoreServicesModel_AnnounceMyPhoneGroupCreateError(uint errorCode, string errorString)
		{
			// The MyPhone error handlers below are posted as async lambdas; most close the wait
			// dialog before showing core's error text under a fixed title.
			Dispatcher.InvokeAsync(async () =>
			{
				CloseWait();
				string Title = Localize.GetString(LocalizationNames.MyPhonePinCode);
				await MessageBoxEx.Show(errorString, Title);
			});
		}

		private static async void CoreServicesModel_AnnounceMyPhoneGroupCredentialsUpdateError(uint errorCode, string errorString)
		{
			// Runs on the raising thread and shows core's error text under the update-pin title.
			string Title = Localize.GetString(LocalizationNames.MyPhoneUpdatePin);
			await MessageBoxEx.Show(errorString, Title);
		}

		private static void CoreServicesModel_AnnounceMyPhoneGroupCredentialsValidated()
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  // Skipped while the old password is being validated for
										  // an update, so only a direct validation reaches the
										  // panel.
										  if (!_validatingOldPasswordForUpdatePassword && _settingsWindow != null)
											  _settingsWindow._myPhoneGroupSettingsPanel.MyPhonePasswordValidated();

										  return null;
									  }), null);
		}

		private static void CoreServicesModel_AnnounceMyPhoneGroupCredentialsValidateError(uint errorCode, string errorString)
		{
			Dispatcher.InvokeAsync(async () =>
			{
				// Same guard as the validated event: while the old password is validated for an
				// update, neither the error box nor the panel's error handling runs.
				if (!_validatingOldPasswordForUpdatePassword)
				{
					string Title = Localize.GetString(LocalizationNames.MyPhoneUpdatePin);
					await MessageBoxEx.Show(errorString, Title);
					if (_settingsWindow != null)
						_settingsWindow._myPhoneGroupSettingsPanel.MyPhonePasswordValidateError();
				}
			});
		}

		private static void CoreServicesModel_AnnounceMyPhoneGroupInfoChanged(UserAccountInfo userAccountInfo, List<RingGroupInfo> ringGroupInfo)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  // Refreshes the group list with the account info and
										  // group list delivered by the event.
										  if (_settingsWindow != null)
											  _settingsWindow._myPhoneGroupSettingsPanel.updateMyPhoneGroupListItems(userAccountInfo, ringGroupInfo);
										  return null;
									  }), null);
		}

		/// <summary>
		/// Called when there an error accepting a MyPhone group invite
		/// </summary>
		private static void CoreServicesModel_AnnounceMyPhoneGroupInviteAcceptError(uint errorCode, string errorString)
		{
			Dispatcher.InvokeAsync(async () =>
			{
				// Closes the wait dialog before showing the accept error.
				CloseWait();
				string Title = Localize.GetString(LocalizationNames.MyPhoneAcceptInvitation);
				await MessageBoxEx.Show(errorString, Title);
			});
		}

		/// <summary>
		/// Process the received MyPhone access authorization
		/// </summary>
		/// <param name="myPhoneGroupInviteInfo"></param>
		private static void CoreServicesModel_AnnounceMyPhoneGroupInviteInfoReceived(RingGroupInviteInfo myPhoneGroupInviteInfo)
		{
			// The invite is stored first so CheckPendingMyPhoneNotifications can show it later; a
			// newer invite replaces an unshown older one.
			UnprocessedMyPhoneGroupInviteInfo = myPhoneGroupInviteInfo;

			if (ShouldDisplayMyPhoneDialog)
			{
				ProcessMyPhoneInviteRequest();
			}
		}

		private static void CoreServicesModel_AnnounceMyPhoneGroupItemAdded(string number)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  // Each item change refreshes the group items, closes the
										  // wait dialog and, if settings is open, updates the
										  // group list from the refreshed items.
										  CoreServicesModel.RingGroupItemsRefresh();
										  CloseWait();

										  if (_settingsWindow != null)
											  _settingsWindow._myPhoneGroupSettingsPanel.updateMyPhoneGroupListItems(CoreServicesModel.UserAccountInfo, CoreServicesModel.RingGroupItemsGet());

										  return null;
									  }), null);
		}

		private static void CoreServicesModel_AnnounceMyPhoneGroupItemAddError(uint errorCode, string errorString)
		{
			Dispatcher.InvokeAsync(async () =>
			{
				// Errors refresh the items too, so the panel reflects what core actually holds.
				CoreServicesModel.RingGroupItemsRefresh();
				CloseWait();

				string Title = Localize.GetString(LocalizationNames.MyPhoneEditPhone);
				await MessageBoxEx.Show(errorString, Title);
			});
		}

		private static void CoreServicesModel_AnnounceMyPhoneGroupItemDeleted(string number)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  CoreServicesModel.RingGroupItemsRefresh();
										  CloseWait();

										  if (_settingsWindow != null)
											  _settingsWindow._myPhoneGroupSettingsPanel.updateMyPhoneGroupListItems(CoreServicesModel.UserAccountInfo, CoreServicesModel.RingGroupItemsGet());

										  return null;
									  }), null);
		}

		private static void CoreServicesModel_AnnounceMyPhoneGroupItemDeleteError(uint errorCode, string errorString)
		{
			// Errors with this code still refresh the items and close the wait dialog but show no
			// message box.
			const uint MGHRC_RETRIEVED_FROM_CACHE = 87;

			Dispatcher.InvokeAsync(async () =>
			{
				CoreServicesModel.RingGroupItemsRefresh();
				CloseWait();

				if (errorCode != MGHRC_RETRIEVED_FROM_CACHE)
				{
					string Title = Localize.GetString(LocalizationNames.MyPhoneDeletePhone);
					await MessageBoxEx.Show(errorString, Title);
				}
			});
		}

		private static void CoreServicesModel_AnnounceMyPhoneGroupItemEdited(string number)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  // Editing closes no wait dialog here, unlike add and
										  // delete.
										  CoreServicesModel.RingGroupItemsRefresh();

										  if (_settingsWindow != null)
											  _settingsWindow._myPhoneGroupSettingsPanel.updateMyPhoneGroupListItems(CoreServicesModel.UserAccountInfo, CoreServicesModel.RingGroupItemsGet());

										  return null;
									  }), null);
		}

		private static void CoreServicesModel_AnnounceMyPhoneGroupItemEditError(uint errorCode, string errorString)
		{
			Dispatcher.InvokeAsync(async () =>
			{
				CoreServicesModel.RingGroupItemsRefresh();

				string Title = Localize.GetString(LocalizationNames.MyPhoneChangeDescription);
				await MessageBoxEx.Show(errorString, Title);
			});
		}

		/// <summary>
		/// Called when we receive notification that we've been removed from the group
		/// </summary>
		private static void CoreServicesModel_AnnounceMyPhoneGroupRemoved()
		{
			// Removal makes every earlier group notice stale: it queues the removed notice and
			// clears the created notice, its re-login flag and any invite. The notice shows now
			// only if ShouldDisplayMyPhoneDialog allows it.
			_unprocessedMyPhoneRemovedNotification = true;
			_myPhoneAutomaticLoginGroupCreatedByCIR = false;	// If we've been removed from the group, set this flag to false, regardless of whether or not we were the creator
			_unprocessedMyPhoneGroupCreatedByCIRNotification = false;
			UnprocessedMyPhoneGroupInviteInfo = null;	// clear any pending MyPhone invite notification, since it's assumed invalid now...

			if (ShouldDisplayMyPhoneDialog)
			{
				ProcessMyPhoneRemovedNotification();
			}
		}

		private static void OnMyPhoneGroupCreated()
		{
			// The mirror of removal: it queues the created notice and clears the removed notice,
			// the removed re-login flag and any invite.
			_unprocessedMyPhoneGroupCreatedByCIRNotification = true;
			_myPhoneAutomaticLoginRemovedFromGroup = false;
			_unprocessedMyPhoneRemovedNotification = false;
			UnprocessedMyPhoneGroupInviteInfo = null; // clear any pending MyPhone invite notification, since it's assumed invalid now...

			if (ShouldDisplayMyPhoneDialog)
			{
				ProcessMyPhoneGroupCreatedByCIRNotification();
			}

			// Any open invitation window is closed on the UI thread whether or not the notice
			// could be shown now.
			BeginInvoke(() =>
			{
				if (_myPhoneReceiveInvitationWindow != null)
					_myPhoneReceiveInvitationWindow.Close();
			});
		}

		#endregion MyPhone

		private static async void OnOfflineModeSaveError()
		{
			// Also used by ShowSettings when core is offline.
			CloseWait();

			string title = Localize.GetString(LocalizationNames.SaveChangesOfflineError);
			string message = Localize.GetString(LocalizationNames.SaveChangesOfflineWarning);
			await MessageBoxEx.ShowError(message, title);
		}

		/// <summary>
		/// Handle critical user logged out messages from Core.
		/// </summary>
		/// <param name="reason"></param>
		private static void OnUserLoggedOut(UserLoggedOutReason reason)
		{
			App.Current.Dispatcher.InvokeAsync(async () =>
			{
				// Polls once per 1000 ms on a thread-pool thread while a 911 call or a SignMail
				// recording is active, or an agent-mode call is in progress, so the logout waits
				// for them without blocking the UI.
				await Task.Run(() =>
				{
					while (CallServicesModel.In911Call ||
						   CallServicesModel.RecordingSignMail ||
						   (EnabledUserSettingsVM.Instance.IsAgentInterfaceMode && CallServicesModel.InACall) )
					{
						System.Threading.Thread.Sleep(1000);
					}
				});

				// For a credentials update, an open call window is also awaited until it closes
				// before every call is hung up.
				if (reason == UserLoggedOutReason.UserCredentialsUpdated && _videoCallWindow != null)
				{
					await _videoCallWindow.WaitForClose();
				}
				
				await CallServicesModel.HangupAllCallsAndWait();

				// Close Sign Mail Center window/video player
				if (IsVideoPlayerWindowShowing)
				{
					CloseAllVideoPlayerWindows();
				}
				if (signMailPlayerWindow != null)
				{
					signMailPlayerWindow.Close();
				}

				// Close everything, destroy the MainWindow,
				await MainWindowPresenter.Close();

				switch (reason)
				{
					// Only duplicate-login and credentials-updated logouts also log out of the
					// conference manager and show a notice after the login window; other reasons
					// just return to the login window.
					case UserLoggedOutReason.DuplicateLogin:
					case UserLoggedOutReason.UserCredentialsUpdated:
						ConferenceManager.Logout();
						break;
				}

				// Show the login window.
				ShowLoginWindow();

				switch (reason)
				{
					case UserLoggedOutReason.DuplicateLogin:
						ShowMessage(Localize.GetString(LocalizationNames.LoggedOutInOtherAppNoticeText));
						break;
					case UserLoggedOutReason.UserCredentialsUpdated:
						ShowMessage(Localize.GetString(LocalizationNames.LoggedOutInOtherAppPinChangedNoticeText));
						break;
				}
			});
		}

		#endregion ShowWindows
		#region AppIsReadyToShowMyPhoneDialog

		private static bool ShouldDisplayMyPhoneDialog
		{
			// A MyPhone dialog shows at once only when there is no call, no dialog presenter
			// showing, no MyPhone window open, no SignMail recording, and the main window is
			// shown.
			get { return !CallServicesModel.InAnyCall && !DialogPresenter.AnyCurrentlyDisplaying() && !IsMyPhoneNotificationWindowShowing && MainWindowPresenter.Shown && !CallServicesModel.RecordingSignMail; }
		}

		/// <summary>
		/// Check if any pending my phone notifications should be shown.
		/// </summary>
		public static void CheckPendingMyPhoneNotifications()
		{
			// Looser than ShouldDisplayMyPhoneDialog: only the main window and the absence of a
			// call are checked.
			if (!MainWindowPresenter.Shown || CallServicesModel.InAnyCall)
				return;

			// The invite and removed notices are posted, while on the UI thread the created notice
			// runs inline. The created notice then shows first and clears the invite, so the
			// already-posted invite callback finds nothing and returns.
			if (UnprocessedMyPhoneGroupInviteInfo != null)
				ProcessMyPhoneInviteRequest();

			if (_unprocessedMyPhoneRemovedNotification)
				ProcessMyPhoneRemovedNotification();

			if (_unprocessedMyPhoneGroupCreatedByCIRNotification)
				ProcessMyPhoneGroupCreatedByCIRNotification();
		}

		#endregion AppIsReadyToShowMyPhoneDialog

		#region CallAndSignMailWindows

		public static void ShowVideoCallWindow(Call call)
		{
			// Synchronous Invoke: the thread raising dialing or connecting waits for this to
			// finish. A minimized main window is restored first.
			Dispatcher.Invoke(DispatcherPriority.Normal,
									  new DispatcherOperationCallback(a =>
									  {
										  if (MainWindowPresenter.MainWindow?.WindowState == WindowState.Minimized)
											  MainWindowPresenter.MainWindow.WindowState = WindowState.Normal;
										  if (_videoCallWindow == null)
										  {
											  // The incoming window is closed under the lock
											  // before the call window is built, so the two never
											  // stay open together.
											  lock (IncomingCallLock)
												  if (_incomingCallWindow != null)
												  {
													  _incomingCallWindow.Close(false);
													  _incomingCallWindow = null;
												  }

											  _videoCallWindow = new VideoCallWindow(call);

											  // The call window is owned by the main window and
											  // centered on it only when the main window is shown.
											  if (MainWindowPresenter.Shown)
											  {
												  _videoCallWindow.SetOwner(MainWindowPresenter.MainWindow);
												  _videoCallWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
											  }

											  if (CoreService.LoggedIn == true)
											  {
												  _videoCallWindow.Show();
											  }
											  else
											  {
												  // When not logged in, ShowDialog is queued with
												  // InvokeAsync so this Invoke returns instead of
												  // staying inside a modal loop.
												  App.Current.Dispatcher.InvokeAsync(_videoCallWindow.ShowDialog);
											  }
										  }
										  // Raised even when the call window already existed.
										  if (AnnounceCallWindows != null)
											  AnnounceCallWindows(call);
										  return null;
									  }), null);
		}

		public static void ConferenceManager_TransferFailed(Call call, TransferFailedReason transferFailedReason)
		{
			Dispatcher.InvokeAsync(async () =>
			{
				string message;
				// UnableToConnectCall has its own message; UnableToTransferCall and any other
				// reason share the switch-call message.
				switch (transferFailedReason)
				{
					case TransferFailedReason.UnableToConnectCall:
						message = Localize.GetString(LocalizationNames.UnableToConnectCall);
						break;
					case TransferFailedReason.UnableToTransferCall:
					default:
						message = Localize.GetString(LocalizationNames.UnableToSwitchCall);
						break;
				}

				await MessageBoxEx.Show(message);
			});
		}

		public static void OnSignMailRecordWindowClosed()
		{
			// Clears the field and brings the main window forward if it is shown.
			_signMailWindow = null;

			if (MainWindowPresenter.Shown)
			{
				MainWindowPresenter.MainWindow.BringToFrontAfterCall();
			}
		}

		#endregion CallAndSignMailWindows

		#region InvokeHelpers

		private static Dispatcher Dispatcher
		{
			get
			{
				// Null when no application object exists, which IsInvokeRequired treats as no
				// marshalling needed.
				if (App.Current == null)
					return null;

				return App.Current.Dispatcher;
			}
		}

		internal static bool IsInvokeRequired
		{
			get
			{
				try
				{
					// A null Dispatcher throws NullReferenceException here, which the catch turns
					// into false, so callers run inline.
					return !Dispatcher.CheckAccess();
				}
				catch (NullReferenceException)
				{
					// If the Dispatcher is null, then our application is still in test mode and we do not need to 
					// make background calls, (which will fail).
					return false;
				}
			}
		}

		/// <summary>
		/// Method helps with cross threading invokes. This method is passed at least one argument that
		/// is the method, followed by however many arguments the passed in method can take as passed references.
		/// </summary>
		/// <param name="method"></param>
		/// <param name="args"></param>
		internal static object Invoke(Delegate method, params object[] args)
		{
			// Blocks until the delegate has run on the UI thread and returns its result.
			return Dispatcher.Invoke(method, args);
		}

		internal static T Invoke<T>(Func<T> method)
		{
			return Dispatcher.Invoke(method);
		}

		/// <summary>
		/// Works just like Invoke besides that we allow background processing
		/// </summary>
		/// <param name="method"></param>
		/// <param name="args"></param>
		internal static void BeginInvoke(Delegate method, params object[] args)
		{
			// Queues the delegate at the dispatcher's default Normal priority and returns at once;
			// the caller sees neither its result nor its exceptions.
			Dispatcher.BeginInvoke(method, args);
		}

		#endregion InvokeHelpers

		#region Personal Greeting

		public static SignMailGreetingRecordVM InitiateSignMailGreetingRecord(SignMailGreetingInfoItem defaultGreetingInfo, SignMailGreetingInfoItem personalGreetingInfo,
																		 SignMailPreferences GreetingPreferences)
		{
			if (IsInvokeRequired)
			{
				// Off the UI thread this blocks through Dispatcher.Invoke and returns the UI
				// thread's result.
				return (SignMailGreetingRecordVM)Dispatcher.Invoke(new Func<SignMailGreetingInfoItem, SignMailGreetingInfoItem, SignMailPreferences,
															SignMailGreetingRecordVM>(InitiateSignMailGreetingRecord),
															defaultGreetingInfo, personalGreetingInfo, GreetingPreferences);
			}

			// A call window or a SignMail window refuses recording with an error and focuses that
			// window; an open recorder is only focused. All three cases return null.
			if (_videoCallWindow != null)
			{
				ShowError(Localize.GetString(LocalizationNames.GreetingVideoCall));
				_videoCallWindow.BringIntoView();
				_videoCallWindow.Focus();
				return null;
			}

			if (_signMailWindow != null)
			{
				ShowError(Localize.GetString(LocalizationNames.GreetingSignMailCall));
				_signMailWindow.BringIntoView();
				_signMailWindow.Focus();
				return null;
			}

			if (_signMailGreetingWindow != null)
			{
				_signMailGreetingWindow.BringIntoView();
				_signMailGreetingWindow.Focus();
				return null;
			}

			var newViewModel = new SignMailGreetingRecordVM(defaultGreetingInfo, personalGreetingInfo, GreetingPreferences);

			var newWindow = new SignMailGreetingRecord();
			newViewModel.LocalWindow = newWindow;

			newWindow.DataContext = newViewModel;
			WindowUtils.CenterOnMainWindow(newWindow);
			newWindow.SetOwner(_settingsWindow);

			// The field is set only while the modal recorder is open. The returned view model
			// comes back after the window has closed.
			_signMailGreetingWindow = newWindow;
			newWindow.ShowDialog();
			_signMailGreetingWindow = null;

			return newViewModel;
		}

		#endregion

		public static void InitiateSignMail(Call call)
		{
			BeginInvoke(() =>
				{
					try
					{
						// Nothing opens for a call that is being destroyed. Any earlier SignMail
						// window is force-closed first, since this code already runs on the UI
						// thread.
						if (!call.IsDestructing)
						{
							CloseSignMailRecordWindow(true);
							_signMailWindow = new SignMailWindow(call);
							WindowUtils.CenterOnMainWindow(_signMailWindow);

							_signMailWindow.ShowDialog();
						}
					}
					catch (InvalidOperationException)
					{
					}
				});
		}

		#region ImportContacts

		private static void ContactImportComplete(int id)
		{
			// Closes the wait dialog, then reports the result from the UI thread.
			CloseWait();

			Dispatcher.InvokeAsync(async () =>
			{
				// Zero or a negative value reports failure; a positive value goes into the success
				// text and contacts reload from core.
				if (id <= 0)
				{
					await MessageBoxEx.Show(Localize.GetString(LocalizationNames.ImportFailure));
				}
				else
				{
					await MessageBoxEx.Show(string.Format(Localize.GetString(LocalizationNames.ImportSuccess), id));
					CoreServicesModel.ReloadContactsFromCore();
				}
			});

			// Both import handlers are detached whichever one fires, so each import run is
			// answered once.
			CoreService.ContactListImportComplete -= ContactImportComplete;
			VideoPhoneEngine.Instance.Contacts.ContactListImportError -= ContactImportError;
		}

		private static void ContactImportError()
		{
			CloseWait();

			Dispatcher.InvokeAsync(async () => { await MessageBoxEx.Show(Localize.GetString(LocalizationNames.ProblemReceivingContactInfo)); });

			CoreService.ContactListImportComplete -= ContactImportComplete;
			VideoPhoneEngine.Instance.Contacts.ContactListImportError -= ContactImportError;
		}

		public static void ImportContacts(string phoneNumber, string password)
		{
			// The handlers are attached before the worker starts, so a quick result is not missed.
			CoreService.ContactListImportComplete += ContactImportComplete;
			VideoPhoneEngine.Instance.Contacts.ContactListImportError += ContactImportError;

			using (BackgroundWorker backgroundWorker = new BackgroundWorker())
			{
				backgroundWorker.DoWork += (s, args) =>
				{
					// From the worker thread ShowWait only posts the wait dialog and returns, so
					// the import request runs while the dialog opens.
					ShowWait(Localize.GetString(LocalizationNames.RetrievingContactsFromVrs), true);
					CoreService.ImportContacts(TextUtilities.CleanDialString(phoneNumber), password);
				};
				backgroundWorker.RunWorkerAsync();
			}
		}

		#endregion

		#region Favorites

		private static async void OnFavoriteError()
		{
			// Re-posts itself, then formats the favorites limit into the message.
			if (IsInvokeRequired)
			{
				BeginInvoke(OnFavoriteError);
				return;
			}

			string title = Localize.GetString(LocalizationNames.MaxFavoritesExceeded);
			string message = string.Format(Localize.GetString(LocalizationNames.MaxFavoritesReached), CoreServicesModel.FavoriteLimit);
			await MessageBoxEx.ShowError(message, title);
		}

		#endregion Favorites

		#region MyPhone
		/// <summary>
		/// Tell CORE to create a new MyPhone access group
		/// </summary>
		/// <param name="description"></param>
		/// <param name="password"></param>
		public static void MyPhoneGroupCreate(string description, string password)
		{
			// On the worker, ShowWait and CloseWait are both posted, so the wait dialog opens and
			// is queued to close once the request call returns. The result handlers call CloseWait
			// again, which does nothing when no dialog is open.
			using (BackgroundWorker backgroundWorker = new BackgroundWorker())
			{
				backgroundWorker.DoWork += (s, args) =>
				{
					ShowWait(Localize.GetString(LocalizationNames.CreatingMyPhoneGroup), true);
					CoreServicesModel.RingGroupCreate(description, password);
					CloseWait();
				};
				backgroundWorker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Tell CORE to add a new Phone to the currently logged in users MyPhone access group
		/// </summary>
		/// <param name="phoneNumber"></param>
		/// <param name="description"></param>
		public static void MyPhoneGroupSendAddPhoneRequest(string phoneNumber, string description)
		{
			using (BackgroundWorker backgroundWorker = new BackgroundWorker())
			{
				backgroundWorker.DoWork += (s, args) =>
				{
					// Same worker pattern as group creation, for adding a phone to the group.
					ShowWait(Localize.GetString(LocalizationNames.AddingVideophone), true);
					CoreServicesModel.RingGroupItemAdd(phoneNumber, description);
					CloseWait();
				};
				backgroundWorker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Tell CORE to delete a Phone from the currently logged in users MyPhone access group
		/// </summary>
		/// <param name="phoneNumber"></param>
		public static void MyPhoneGroupSendDeletePhoneRequest(string phoneNumber)
		{
			using (BackgroundWorker backgroundWorker = new BackgroundWorker())
			{
				backgroundWorker.DoWork += (s, args) =>
				{
					// Same worker pattern, for removing a phone from the group.
					ShowWait(Localize.GetString(LocalizationNames.RemovingVideophone), true);
					CoreServicesModel.RingGroupItemDelete(phoneNumber);
					CloseWait();
				};
				backgroundWorker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Tell core we accept the MyPhone request and send login account credentials
		/// </summary>
		/// <param name="inviteInfo"></param>
		public static void MyPhoneGroupInviteAccept(RingGroupInviteInfo inviteInfo)
		{
			// Accepts by the group's local number taken from the invite.
			CoreServicesModel.RingGroupInviteAccept(inviteInfo.RingGroupLocalNumber);
			// after they accept, force a reload of their profile pictured. this is not a must, but
			// is a nice visual cue to them that the group membership status has been modified.
			Task.Factory.StartNew(() => ContactPhotoManager.Instance.RestoreProfilePhoto());
		}

		/// <summary>
		/// Validate the given credentials against the active user account
		/// </summary>
		/// <param name="phoneNumber"></param>
		/// <param name="password"></param>
		public static void MyPhoneGroupCredentialsValidate(string phoneNumber, string password)
		{
			// Runs on a worker without a wait dialog; the result arrives as the
			// credentials-validated or validate-error event.
			using (BackgroundWorker backgroundWorker = new BackgroundWorker())
			{
				backgroundWorker.DoWork += (s, args) =>
				{
					CoreServicesModel.RingGroupCredentialsValidate(phoneNumber, password);
				};
				backgroundWorker.RunWorkerAsync();
			}
		}

		#endregion

		#region Login Window

		private static bool IsSignInAllowed()
		{
			// Refused while a login window exists or the update presenter is showing.
			return _userLogin == null && !UpdatePresenter.Instance.IsCurrentlyDisplayed;
		}

		/// <summary>
		/// Show the login window
		/// </summary>
		public static void ShowLoginWindow()
		{
			// The check runs on the calling thread, before marshalling.
			if (!IsSignInAllowed())
				return;

			if (IsInvokeRequired)
			{
				BeginInvoke(ShowLoginWindow);
				return;
			}

			// Clear out the settings window since we're logging out.
			if (_settingsWindow != null)
			{
				try
				{
					_settingsWindow.Close();
					_settingsWindow = null;
				}
				catch
				{ }
			}

			if (_userLogin == null)
			{
				_userLogin = new UserLogin();
				_userLogin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				_userLogin.Closed += (a, b) =>
				{
					_userLogin = null;
				};
			}

			// Setting MainWindow makes members here that use App.Current.MainWindow, such as
			// activation from another launch and the VRS prompt owner, refer to the login window.
			App.Current.MainWindow = _userLogin;

			_userLogin.Show();
		}

		public static bool IsPsmgRecordingWindowShowing
		{
			get
			{
				return _signMailGreetingWindow != null;
			}
		}

		#endregion Login Window

		#region CloseWindows

		public static bool IsSettingsWindowShowing
		{
			get { return _settingsWindow != null; }
		}

		public static bool IsMyPhoneNotificationWindowShowing
		{
			get
			{
				// The account-information password window counts too, so it also holds back
				// MyPhone notices.
				return _accountInformationChangePasswordWindow != null
					   || _myPhoneReceiveInvitationWindow != null
					   || _myPhoneRemovedWindow != null
					   || _myPhoneGroupCreatedByCIRWindow != null;
			}
		}

		public static bool IsMyPhoneWindowThatLogsOutShowing
		{
			// Only the group-created notice counts here; it is the one followed by a new login.
			get { return _myPhoneGroupCreatedByCIRWindow != null; }
		}

		public static bool IsProfilePhotoWindowShowing
		{
			get { return photoEditor != null; }
		}

		public static bool IsChangePasswordWindowShowing
		{
			get { return changePasswordWindow != null; }
		}

		/// <summary>
		/// Clear out all window variables.
		/// </summary>
		public static void Clear()
		{
			// Re-posts itself. The wait dialog stays open during an automatic MyPhone re-login;
			// window references are dropped without closing their windows.
			if (IsInvokeRequired)
			{
				BeginInvoke(Clear);
				return;
			}

			if (!_myPhoneAutomaticLoginRemovedFromGroup && !_myPhoneAutomaticLoginGroupCreatedByCIR)
				CloseWait();
			_initializedAfterSignIn = false;
			_videoCallWindow = null;
			for (var index = 0; index < videoPlayerWindows.Length; ++index)
			{
				videoPlayerWindows[index] = null;
			}
			_myPhoneReceiveInvitationWindow = null;
		}

		internal static void AnswerIncomingCall(Call call, bool withVideoPrivacy)
		{
			// Greeting recording stops before the call is answered.
			CloseSignMailGreetingRecordWindow();
			CallServicesModel.AnswerIncomingCall(call, withVideoPrivacy);
		}

		internal static void PauseVideoPlayer()
		{
			if (IsInvokeRequired)
			{
				BeginInvoke(PauseVideoPlayer);
				return;
			}

			// Pauses the slot windows only; the SignMail player has PauseSignMailPlayerWindow.
			foreach (var player in videoPlayerWindows)
			{
				if (player != null)
					player.Pause();
			}
		}

		/// <summary>
		/// Close the settings window
		/// </summary>
		internal static void CloseSettingsWindow()
		{
			if (IsInvokeRequired)
			{
				BeginInvoke(CloseSettingsWindow);
				return;
			}

			// Closes and clears the settings window.
			if (_settingsWindow != null)
			{
				_settingsWindow.Close();
				_settingsWindow = null;
			}
		}

		internal static void CloseSignMailGreetingRecordWindow(bool synchronous = false)
		{
			if (IsInvokeRequired)
			{
				if (synchronous)
					Invoke(new Action<bool>(CloseSignMailGreetingRecordWindow), synchronous);
				else
					BeginInvoke(new Action<bool>(CloseSignMailGreetingRecordWindow), synchronous);
				return;
			}

			// Uses ForceClose, then clears the field.
			if (_signMailGreetingWindow != null)
			{
				_signMailGreetingWindow.ForceClose();
				_signMailGreetingWindow = null;
			}
		}

		/// <summary>
		/// Close the photo edit window
		/// </summary>
		internal static void CloseProfilePhotoWindow()
		{
			if (IsInvokeRequired)
			{
				BeginInvoke(CloseProfilePhotoWindow);
				return;
			}

			if (photoEditor != null)
			{
				photoEditor.Close();
				photoEditor = null;
			}
		}

		/// <summary>
		/// Close the password change window
		/// </summary>
		internal static void CloseChangePasswordWindow()
		{
			if (IsInvokeRequired)
			{
				BeginInvoke(CloseChangePasswordWindow);
				return;
			}

			if (changePasswordWindow != null)
			{
				changePasswordWindow.Close();
				changePasswordWindow = null;
			}
		}

		internal static void CloseAccountInformationWindow()
		{
			if (IsInvokeRequired)
			{
				BeginInvoke(CloseAccountInformationWindow);
				return;
			}

			if (_accountInformationChangePasswordWindow != null)
			{
				_accountInformationChangePasswordWindow.Close();
				_accountInformationChangePasswordWindow = null;
			}
		}

		internal static void CloseUserLoginWindow(bool synchronous = false)
		{
			if (IsInvokeRequired)
			{
				if (synchronous)
					Invoke(new Action<bool>(CloseUserLoginWindow), synchronous);
				else
					BeginInvoke(new Action<bool>(CloseUserLoginWindow), synchronous);
				return;
			}

			// The field is not cleared here; the login window's Closed handler does that.
			if (_userLogin != null)
				_userLogin.Close();
		}

		internal static void HideUserLoginWindow(bool synchronous = false)
		{
			if (IsInvokeRequired)
			{
				if (synchronous)
					Invoke(new Action<bool>(HideUserLoginWindow), synchronous);
				else
					BeginInvoke(new Action<bool>(HideUserLoginWindow), synchronous);
				return;
			}

			// Hiding keeps the reference, so IsSignInAllowed still refuses a new login window.
			if (_userLogin != null)
				_userLogin.Hide();
		}

		#endregion CloseWindows
	}
}
