/*
 * Keeps track of which call sits in each of five slots (incoming, outgoing, answered, active and
 * on hold), moves calls between those slots as call events arrive, and applies the user's call
 * commands such as dial, answer, hold, swap and hang up. Initialize subscribes the private
 * handlers to the Call, VideoLink, ConferenceManager and MessageViewer events, and Shutdown
 * removes them again. Changes that touch several slots at once run under switchCallsLock. The slot
 * setters raise ActiveCallChanged, CallOnHoldChanged and CallCountChanged. Local video and audio
 * privacy are saved when a call starts and restored when the last call ends. Call results are
 * turned into localized error dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common;
using Common.Managers;
using Common.USBLight;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.Models;
using gardaLia.Presenters;
using gardaLia.Presenters.Dialogs;
using gardaLia.Properties;
using gardaLia.ViewModels;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;
using CallChangedEventArgs = gardaLia.Models.CallChangedEventArgs;

namespace gardaLia
{
	public class CallServicesModel
	{
		/// <summary>
		/// Video privacy saved when a call is dialed, connected or answered, so that
		/// RevertVideoPrivacy can restore it later; null means nothing is saved, and revert then
		/// does nothing.
		/// </summary>
		private static bool? _preCallVideoPrivacy;
		/// <summary>
		/// While true, SetLocalVideoPrivacy ignores every request; only LockLocalVideoPrivacy sets
		/// or clears it, and LocalVideoPrivacyDisabled does not check it.
		/// </summary>
		private static bool _videoPrivacyLocked;
		/// <summary>
		/// When non-null, RevertVideoPrivacy writes the saved pre-call value here instead of
		/// applying it to the camera.
		/// </summary>
		public static bool? VideoPrivacyPreLockState { get; set; }
		/// <summary>
		/// Audio privacy captured at call start; RevertAudioPrivacy applies it once and resets it
		/// to null.
		/// </summary>
		private static bool? preCallAudioPrivacy;
		/// <summary>
		/// Backing fields for the slot properties below; only the properties raise the change and
		/// count events, so writing a field directly skips them.
		/// </summary>
		private static Call _activeCall;
		private static Call _callOnHold;
		private static Call _incomingCall;
		private static Call _answeredCall;
		private static Call _outGoingCall;

		/// <summary>
		/// Call that was active when a new outgoing call or direct SignMail began; the disconnect
		/// handler resumes and clears it, and CallDialing clears it when it moves the active call
		/// into the hold slot.
		/// </summary>
		private static Call holdCandidate;

		/// <summary>
		/// Serializes multi-slot updates between the event handlers, the user commands and the
		/// delayed resume task started in ConferenceManager_CallDisconnected.
		/// </summary>
		private static readonly object switchCallsLock = new object();

		public static event UpdateVideoPrivacy AnnounceLocalVideoPrivacy;
		public static event UpdateVideoPrivacy AnnounceRemoteVideoPrivacy;
		public static event Action<Call> AnnounceIncomingCall;
		public static event Action AnnounceCallTerminated;
		public static event CallEnded AnnounceCallEnded;
		public static event Action<CallChangedEventArgs> ActiveCallChanged;
		public static event Action<CallChangedEventArgs> CallOnHoldChanged;
		public static event Action<int> CallCountChanged;

		#region Global Settings

		/// <summary>
		///     Gets an indiciation if the application is engaged in a call.
		/// </summary>
		/// <returns>
		///     true -> An call is in progress. don't yeild
		/// </returns>
		public static bool InACall
		{
			get
			{
				try
				{
					// True only for an active call that is past setup and is neither incoming nor
					// terminated; any exception while reading the state falls through to false.
					return ActiveCall != null && ActiveCall.State != CallState.Setup
					       && ActiveCall.State != CallState.Terminated && ActiveCall.State != CallState.Incoming;
				}
				catch
				{
				}

				return false;
			}
		}

		public static bool InAnyCall
		{
			get
			{
				// Scans every filled slot, so a terminated call left in a slot does not count, but
				// any live call in any slot does.
				return Calls.Any(x => x.State != CallState.Terminated);
			}
		}

		public static bool InTwoCalls
		{
			get
			{
				// Needs a live active call plus either a held or an incoming call; an outgoing
				// call beside the active one does not count here.
				return InACall && (CallOnHold != null || IncomingCall != null);
			}
		}

		public static bool In911Call
		{
			// Exact match on DialString across every filled slot, including calls that are already
			// terminated.
			get { return Calls.Any(x => x.DialString == "911"); }
		}

		/// <summary>
		/// When set, the disconnect handler leaves the slots untouched if nothing is active or
		/// held; Initialize and Clear reset it.
		/// </summary>
		public static bool RecordingSignMail { get; set; }

		private static void MaxCalls(int maxCalls)
		{
			ConferenceManager.MaxCalls = maxCalls;
		}

		public static string RelayLanguagePreference
		{
			get
			{
				// StartCall falls back to this value when the resolved contact has no relay
				// language of its own.
				return ConferenceManager.RelayLanguagePreference;
			}
			set
			{
				ConferenceManager.RelayLanguagePreference = value;
			}
		}

		public static bool VideoPrivacy
		{
			get
			{
				// Read from the property store on every access; the setter is private so that
				// outside code changes privacy through SetLocalVideoPrivacy.
				return PropertyManager.VideoPrivacy.Value;
			}
			private set
			{
				PropertyManager.VideoPrivacy.Value = value;
			}
		}

		#endregion

		public static void RevertVideoPrivacy()
		{
			// Example: the user had privacy off, a call was dialed, and privacy was turned on
			// during the call; at the end this puts it back to off and clears the saved value, so
			// a second revert does nothing.
			if (_preCallVideoPrivacy != null)
			{
				if (VideoPrivacyPreLockState != null)
				{
					// A pre-lock state is being held, so the saved value replaces that state
					// instead of being applied to the engine and camera.
					VideoPrivacyPreLockState = _preCallVideoPrivacy;
				}
				else
				{
					SetLocalVideoPrivacy(_preCallVideoPrivacy.Value);
				}
				_preCallVideoPrivacy = null;
			}
		}

		public static void RevertAudioPrivacy()
		{
			if (preCallAudioPrivacy != null)
			{
				// Applies the audio privacy saved at call start, then clears it so the restore
				// happens only once.
				ConferenceManager.AudioPrivacy = preCallAudioPrivacy.Value;
				preCallAudioPrivacy = null;
			}
		}

		public static void SetLocalVideoPrivacy(bool turnPrivacyOn)
		{
			// Silently does nothing when the interface mode disallows privacy or when privacy is
			// locked.
			if (EnabledUserSettingsVM.Instance.InterfaceModeAllowsVideoPrivacy && !_videoPrivacyLocked)
			{
				PropertyManager.VideoPrivacy.Value = turnPrivacyOn;
				VideoPrivacy = turnPrivacyOn;
				if (AnnounceLocalVideoPrivacy != null)
				{
					AnnounceLocalVideoPrivacy(turnPrivacyOn);
				}

				// The engine is told first, then the camera follows: capture stops while privacy
				// is on and restarts when it is off.
				ConferenceManager.SetVideoPrivacy(turnPrivacyOn);
				if (turnPrivacyOn)
				{
					VideoCaptureManager.Instance.StopVideoCapture();
				}
				else
				{
					VideoCaptureManager.Instance.StartVideoCapture();
				}
			}
		}

		public static void LocalVideoPrivacyDisabled()
		{
			// Forces privacy off without the interface-mode or lock checks that
			// SetLocalVideoPrivacy applies.
			PropertyManager.VideoPrivacy.Value = false;
			VideoPrivacy = false;

			AnnounceLocalVideoPrivacy?.Invoke(false);
			ConferenceManager.SetVideoPrivacy(false);
			VideoCaptureManager.Instance.StartVideoCapture();
		}

		public static void LockLocalVideoPrivacy(bool lockPrivacy)
		{
			// Order matters: when locking, privacy is forced off before the flag is set, because
			// SetLocalVideoPrivacy ignores requests once locked; when unlocking, the flag is
			// cleared first so that the revert can apply the saved value.
			if (lockPrivacy)
			{
				_preCallVideoPrivacy = VideoPrivacy;
				SetLocalVideoPrivacy(false);
				_videoPrivacyLocked = true;
			}
			else
			{
				_videoPrivacyLocked = false;
				RevertVideoPrivacy();
			}
		}

		public static void InitializeSingletons()
		{
			// The enable flag is copied from the stored setting before the light control is
			// initialized.
			USBLightControl.DeviceEnabled = PropertyManager.EnableUSBFlasher.Value;
			USBLightControl.Initialize();
		}

		private static bool _initialized = false;

		public static void Initialize(string localPhoneNumber)
		{
			Logger.Trace("CallServicesModel.Initialize(" + localPhoneNumber + ")", TraceCategory.View);

			// Guards against double subscription: a second call only writes the trace line.
			if (_initialized == false)
			{
				_initialized = true;

				RecordingSignMail = false;

				// These handlers are the entry points for every slot change; Shutdown must remove
				// each one with the same method.
				Call.CallIncoming += ConferenceManager_IncomingCall; //Incoming call
				Call.CallDialing += CallDialing; //Dialing a number
				Call.CallConnecting += ConferenceManager_Conferencing; //OK was pressed on incoming

				VideoLink.RemoteVideoPrivacyEvent += ConferenceManager_RemoteVideoPrivacyChanged;
				VideoLink.LocalVideoPrivacyEvent += ConferenceManager_LocalVideoPrivacyChanged;
				Call.CallResumedLocally += ConferenceManager_CallLocalResumed;
				Call.CallDisconnected += ConferenceManager_CallDisconnected;
				Call.CallLeaveMessage += ConferenceManager_LeaveMessage;
				Call.CallTransferring += ConferenceManager_CallTransferred;
				Call.CallRedirected += ConferenceManager_CallRedirected;
				ConferenceManager.LocalLightRingFlash += ConferenceManager_LocalLightRingFlash;
				Call.CallContinueDial += OnCallContinueDial;
				MessageViewer.DirectSignMailError += OnDirectSignMailError;
				MessageViewer.DirectSignMailToSelfError += OnDirectSignMailToSelfError;

				// Pushes the stored privacy to the engine and camera at start-up, subject to the
				// same interface-mode and lock checks.
				SetLocalVideoPrivacy(PropertyManager.VideoPrivacy.Value);
			}
		}

		public static bool RemoteVideoPrivacy { get; set; }

		private static void ConferenceManager_RemoteVideoPrivacyChanged(bool privacyEnabled)
		{
			// Stored so the current remote state can be read later, not only observed through the
			// event.
			RemoteVideoPrivacy = privacyEnabled;
			AnnounceRemoteVideoPrivacy?.Invoke(privacyEnabled);
		}

		private static void ConferenceManager_LocalVideoPrivacyChanged(bool privacyEnabled)
		{
			// Only relays the engine's change; neither the stored property nor the camera is
			// touched.
			AnnounceLocalVideoPrivacy?.Invoke(privacyEnabled);
		}

		private static void ConferenceManager_LocalLightRingFlash()
		{
			USBLightControl.NudgeFlasher();
		}

		// Called from ConferenceManager callback thread
		private static void OnCallContinueDial(Call call)
		{
			NavigationPresenter.ShowVideoCallWindow(call);
		}

		private static void ConferenceManager_CallLocalResumed(Call call)
		{
			// A null resumed call leaves the active slot as it is.
			if (call != null)
			{
				ActiveCall = call;
			}
		}

		private static void ConferenceManager_CallTransferred(Call call)
		{
			VideoCaptureManager.Instance.ResetVideoResolution();
		}

		private static void ConferenceManager_CallRedirected(Call call)
		{
			NavigationPresenter.RedirectCall(call);
		}

		/// <summary>
		/// Shows a result error unless SignMail was started for this call, announces the end, then
		/// under the lock clears whichever slot held the call, in this priority: incoming, held,
		/// answered, outgoing, active; after that it falls back to the remaining cases.
		/// </summary>
		private static void ConferenceManager_CallDisconnected(Call ipCall)
		{
			if (!ipCall.IsSignMailInitiated)
			{
				if (ipCall.IsDirectSignMail)
				{
					DisplayDirectSignMailResultError(ipCall);
				}
				else if (ipCall.Result == CallResult.EncryptionRequired)
				{
					// Indicate encryption is required
					var presenter = new EncryptionRequiredPresenter();
					presenter.ShowEncryptionRequired(ipCall.OriginalDialString);

				}
				else
				{
					DisplayCallResultError(ipCall.Result);
				}
			}

			// Computed before any slot changes, so the argument says whether the disconnected call
			// was the active one.
			AnnounceCallEnded?.Invoke(ActiveCall == ipCall);

			lock (switchCallsLock)
			{
				// If the same call sits in both the active and the hold slot, the hold slot is
				// emptied first so that the branches below treat the call as a plain active call.
				if (ActiveCall == CallOnHold && ActiveCall == ipCall)
				{
					CallOnHold = null;
				}

				if (ipCall == IncomingCall)
				{
					IncomingCall = null;

					// Privacy is restored only when nothing is active; otherwise a missed incoming
					// call would undo the privacy of the ongoing call.
					if (ActiveCall == null)
					{
						OnCallTerminated();

					}
				}
				else if (ipCall == CallOnHold)
				{
					CallOnHold = null;
				}
				else if (ipCall == AnsweredCall)
				{
					AnsweredCall = null;
				}
				else if (ipCall == OutGoingCall)
				{
					// With nothing held, an outgoing call that ended while active, or with nothing
					// active, finishes the session; with a held call, that call is brought back
					// instead.
					if (CallOnHold == null)
					{
						if (ActiveCall == ipCall || ActiveCall == null)
						{
							OnCallTerminated();

						}
					}
					else
					{
						// The held call is resumed after a one-second delay on a worker task; the
						// task takes the lock again because this handler has released it long
						// before the task runs.
						Task.Factory.StartNew(() =>
							{
								Thread.Sleep(1000);
								lock (switchCallsLock)
								{
									CallOnHold.Resume();
									ActiveCall = CallOnHold;
									CallOnHold = null;
								}
							}
						);
					}
					OutGoingCall = null;
				}
				else if (ipCall == ActiveCall)
				{
					// Priority after the active call ends: a held call resumes and becomes active;
					// otherwise an answered call is promoted; otherwise a pending outgoing call
					// gets a second end announcement; otherwise any waiting incoming call is
					// announced again. Example: A is active and B is held; A drops, B.Resume()
					// runs, and ActiveCall becomes B.
					if (CallOnHold != null)
					{
						CallOnHold.Resume();
						ActiveCall = CallOnHold;
						CallOnHold = null;
					}
					else if (AnsweredCall != null)
					{
						// AnsweredCall is read before the ActiveCall setter clears that slot, so
						// the answered call moves into the active slot intact.
						ActiveCall = AnsweredCall;
						AnsweredCall = null;
					}
					else if (OutGoingCall != null)
					{
						AnnounceCallEnded?.Invoke(true);
						ActiveCall = null;
					}
					else if (IncomingCall != null)
					{
						OnCallTerminated();
						ActiveCall = null;

						// IncomingCall is still set because only the active slot was cleared, so
						// the waiting call is raised again for the UI.
						AnnounceIncomingCall?.Invoke(IncomingCall);
					}
					else if (ActiveCall != null)
					{
						OnCallTerminated();
						ActiveCall = null;
					}
				}
				else if (ActiveCall == null && CallOnHold != null)
				{
					// Nothing is active but a call is held: it is placed in the active slot first
					// and then resumed.
					ActiveCall = CallOnHold;
					CallOnHold = null;
					ActiveCall.Resume();
				}
				// So if someone calls when we are recording a sign mail, we don't blank the screen
				else if (ActiveCall == null && CallOnHold == null && RecordingSignMail)
				{
				}
				else if (ActiveCall == CallOnHold || (ActiveCall == null && CallOnHold != ipCall))
				{
					CallOnHold = null;
				}

				// Runs after every branch, so a call held for a new outgoing call or SignMail
				// resumes whenever any call disconnects.
				if (holdCandidate != null)
				{
					holdCandidate.Resume();
					holdCandidate = null;
				}
			}

			VideoCaptureManager.Instance.ResetVideoResolution();
		}

		private static void OnCallTerminated()
		{
			// Announces first, then restores the video and audio privacy saved when the call
			// started.
			AnnounceCallTerminated?.Invoke();
			RevertVideoPrivacy();
			RevertAudioPrivacy();
		}

		private static void ConferenceManager_LeaveMessage(Call call)
		{
			// The message call takes over the active slot; a live previous active call is put on
			// hold in the engine and moved into the hold slot.
			RevertVideoPrivacy();

			lock (switchCallsLock)
			{
				if (ActiveCall != null && ActiveCall.State != CallState.Terminated)
				{
					ActiveCall.Hold();
					CallOnHold = ActiveCall;
				}
				ActiveCall = call;
				OutGoingCall = null;
			}

			// If there isn't a phone in use, the call will be redirected as a SignMail and this event will occur but
			// there will be a null event handler, so ensure the result from the event is zero whether the event handler is called or not
			if (CallOnHold == null)
			{
				AnnounceCallTerminated?.Invoke();
			}

			// The SignMail path is entered only when logged in; the capture resolution is set to
			// VGA before the recording UI opens, and without SignMail the offline prompt is shown
			// instead.
			if (CoreServicesModel.LoggedIn)
			{
				if (CoreServicesModel.SignMailEnabled)
				{
					VideoCaptureManager.Instance.SetVGAResolution();
					NavigationPresenter.InitiateSignMail(call);
				}
				else
				{
					var message = Localize.GetString(LocalizationNames.UPLOAD_OFFLINE_PROMPT);
					NavigationPresenter.ShowError(message, "");
				}
			}
		}

		private static void OnDirectSignMailToSelfError()
		{
			// The assignment inside the argument also overwrites the shared
			// DefaultSignMailErrorMessage, so later dialogs that use the default message show this
			// text.
			NavigationPresenter.ShowError(DefaultSignMailErrorMessage = Localize.GetString(LocalizationNames.CANNOT_SEND_SELF_SIGNMAIL), DefaultSignMailErrorTitle);
		}

		private static void OnDirectSignMailError(string dialString)
		{
			NavigationPresenter.DisplayCallDialog(dialString, DefaultSignMailErrorTitle, DefaultSignMailErrorMessage, string.Empty);
		}

		/// <summary>
		/// Only the three listed results open the dial dialog with the default SignMail texts;
		/// every other result returns without any UI.
		/// </summary>
		private static void DisplayDirectSignMailResultError(Call call)
		{
			string title;
			string message;

			switch (call.Result)
			{
				//User is not on the network
				case CallResult.PersonalIdUnavailable:
				case CallResult.NotOnNetwork:
				case CallResult.NotRegistered:
					title = DefaultSignMailErrorTitle;
					message = DefaultSignMailErrorMessage;
					break;
				default:
					return;
			}

			NavigationPresenter.DisplayCallDialog(call.DialString, title, message, call.CalledName);
		}


		/// <summary>
		/// This is async void, so callers continue at once. The missing-network box is awaited
		/// before the logged-in check, which means a call-failed error appears only after that box
		/// is closed. Several assignments here also overwrite the shared
		/// DefaultSignMailErrorMessage.
		/// </summary>
		private static  async void DisplayCallResultError(CallResult ieCallResult)
		{
			// Check for network connectivity
			if (!NetworkInterface.GetIsNetworkAvailable())
			{
				var title = DefaultSignMailErrorMessage = Localize.GetString(LocalizationNames.VPN_TITLE);
				await MessageBoxEx.Show(DefaultSignMailErrorMessage = Localize.GetString(LocalizationNames.NO_NETWORK_AVAILABLE), title);
			}

			if (CoreServicesModel.LoggedIn)
			{
				var title = string.Empty;
				var message = DefaultSignMailErrorMessage = Localize.GetString(LocalizationNames.CALL_FAILED_SIGNMAIL);

				// Example: Busy returns with no dialog, DialStringUnreachable shows the
				// unreachable title with the SignMail message, and a result not listed gets the
				// unknown title.
				switch (ieCallResult)
				{
					//  Null Call states let the other side of the call supersede the message shown to the user
					case CallResult.LocalHangup:
					case CallResult.RemoteHangup:
					case CallResult.Rejected:
					case CallResult.Busy:
					case CallResult.CallTransferring:
					case CallResult.CallRedirectSignMail:
						return;

					case CallResult.DialStringUnreachable:
						title = Localize.GetString(LocalizationNames.CALL_FAILED_UNREACHABLE);
						break;

					case CallResult.PersonalIdUnavailable:
						title = Localize.GetString(LocalizationNames.CALL_FAILED_UNAVAILABLE);
						break;
					case CallResult.Unlicensed:
						title = Localize.GetString(LocalizationNames.CALL_FAILED_UNLICENSED);
						break;

					case CallResult.InvalidAddress:
						title = DefaultSignMailErrorMessage = Localize.GetString(LocalizationNames.CALL_FAILED_INVALIDADDRESS);
						break;

					case CallResult.MustSignOut:
						title = Localize.GetString(LocalizationNames.CALL_FAILED_SIGNOUT);
						break;

					case CallResult.RegistrationFailure:
						title = Localize.GetString(LocalizationNames.CALL_FAILED_REGISTRATION);
						break;

					case CallResult.SmartConnectError:
						title = Localize.GetString(LocalizationNames.CALL_FAILED_SMARTCONNECT);
						break;

					case CallResult.BadCredential:
						title = Localize.GetString(LocalizationNames.CALL_FAILED_CREDENTIALS);
						break;

					case CallResult.AddressInUse:
						title = Localize.GetString(LocalizationNames.CALL_FAILED_INUSE);
						break;

					case CallResult.EncryptionNotAllowed:
						title = Localize.GetString(LocalizationNames.CALL_ENCRYPTION_NOT_ALLOWED);
						break;

					case CallResult.EncryptionDialStringError:
						title = Localize.GetString(LocalizationNames.CALL_ENDPOINT_DOES_NOT_USE_ENCRYPTION);
						break;

					case CallResult.AccessDenied:
						// Access denied is the only case that extends the message, with the
						// follow-up action text appended after a space.
						message = message + " " + Localize.GetString(LocalizationNames.CALL_FAILED_ACCESS_DENIED_ACTION);
						title = Localize.GetString(LocalizationNames.CALL_FAILED_ACCESS_DENIED);
						break;

					default:
						title = Localize.GetString(LocalizationNames.CALL_FAILED_UNKNOWN);
						break;
				}

				NavigationPresenter.ShowError(title, message);
			}
		}

		private static void ConferenceManager_IncomingCall(Call call)
		{
			// The slot is filled before the interpreter check, so even a blocked call briefly
			// counts and raises CallCountChanged; a blocked call is hung up and never announced.
			IncomingCall = call;

			if (call != null)
			{
				if (EnabledUserSettingsVM.Instance.UserInterfaceMode == InterfaceMode.Hearing && call.IsRemoteInterpreter)
				{
					var title = Localize.GetString(LocalizationNames.INCOMING_INTERPRETER_CALL_BLOCKED_TITLE);
					NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.INCOMING_INTERPRETER_CALL_BLOCKED), title);
					call.BeginHangUp();
					return;
				}

				if (AnnounceIncomingCall != null)
				{
					AnnounceIncomingCall(call);
				}
			}
		}

		private static void CallDialing(Call call)
		{
			// Privacy is saved at dial time, so ConferenceManager_Conferencing will not overwrite
			// it later.
			_preCallVideoPrivacy = VideoPrivacy;

			preCallAudioPrivacy = ConferenceManager.AudioPrivacy;

			lock (switchCallsLock)
			{
				// Another active call is moved only into the hold slot here, with no Hold() call
				// on it, and holdCandidate is dropped because that call is now tracked as held.
				if (ActiveCall != null && ActiveCall != call)
				{
					CallOnHold = ActiveCall;
					ActiveCall = null;
					holdCandidate = null;
				}
				// The first outgoing call keeps the slot; a second dialing event does not replace
				// it.
				if (OutGoingCall == null)
				{
					OutGoingCall = call;
				}
			}
		}

		private static void ConferenceManager_Conferencing(Call call)
		{
			if (IncomingCall == call)
			{
				IncomingCall = null;
			}
			// Keeps a value already saved by dialing or answering; for example, AnswerIncomingCall
			// with privacy saves the value from before privacy was turned on, and that value
			// survives here.
			if (_preCallVideoPrivacy == null)
			{
				_preCallVideoPrivacy = VideoPrivacy;
			}
			if (preCallAudioPrivacy == null)
			{
				preCallAudioPrivacy = ConferenceManager.AudioPrivacy;
			}

			lock (switchCallsLock)
			{
				// The ActiveCall setter already clears AnsweredCall, and it is cleared again
				// explicitly.
				ActiveCall = call;
				OutGoingCall = null;
				AnsweredCall = null;
			}
		}

		/// <summary>
		/// Levels 1, 1b and 1.1 map to 15 and every later listed level maps to 30; an unlisted
		/// level gives 1.
		/// </summary>
		private static int GetFrameRateForH264Level(H264Level h264Level)
		{
			switch (h264Level)
			{
				case H264Level.Level_1: return 15;
				case H264Level.Level_1_b: return 15;
				case H264Level.Level_1_1: return 15;
				case H264Level.Level_1_2: return 30;
				case H264Level.Level_2: return 30;
				case H264Level.Level_2_1: return 30;
				case H264Level.Level_2_2: return 30;
				case H264Level.Level_3: return 30;
				case H264Level.Level_3_1: return 30;
				case H264Level.Level_3_2: return 30;
				case H264Level.Level_4: return 30;
				case H264Level.Level_4_1: return 30;
				case H264Level.Level_4_2: return 30;
				case H264Level.Level_5: return 30;
				case H264Level.Level_5_1: return 30;
				default: return 1;
			}
		}
		/// <summary>
		/// The level number written without its dot, for example Level_3_1 gives 31 and Level_1_b
		/// gives 11; an unlisted level gives 1.
		/// </summary>
		private static int GetIntegerForH264Level(H264Level h264Level)
		{
			switch (h264Level)
			{
				case H264Level.Level_1: return 10;
				case H264Level.Level_1_b: return 11;
				case H264Level.Level_1_1: return 12;
				case H264Level.Level_1_2: return 13;
				case H264Level.Level_2: return 20;
				case H264Level.Level_2_1: return 21;
				case H264Level.Level_2_2: return 22;
				case H264Level.Level_3: return 30;
				case H264Level.Level_3_1: return 31;
				case H264Level.Level_3_2: return 32;
				case H264Level.Level_4: return 40;
				case H264Level.Level_4_1: return 41;
				case H264Level.Level_4_2: return 42;
				case H264Level.Level_5: return 50;
				case H264Level.Level_5_1: return 51;
				default: return 1;
			}
		}
		public static void StartCall(string dialString, DialSource dialSource, string nameFromCallList = "")
		{
			// A "911" dial string is paired with the default contact for that number instead of a
			// contact-list lookup.
			if (dialString == "911")
			{
				StartCall("911", CoreServicesModel.Default911Contact, dialSource, nameFromCallList);
			}
			else
			{
				CallListItem item = CallListManager.Instance.ContactList.FindMatchingNumber(dialString);
				StartCall(dialString, item, dialSource, nameFromCallList);
			}

		}

		public static void StartCall(string dialString, DialSource dialSource, bool forceEncryption, string nameFromCallList = "")
		{
			CallListItem item = CallListManager.Instance.ContactList.FindMatchingNumber(dialString);
			// noSpeedDial is passed as false, so an invalid grid dial can still fall back to the
			// first speed-dial result.
			StartCall(dialString, item, false, dialSource, forceEncryption, nameFromCallList);
		}

		public static void StartCall(string dialString, CallListItem item, DialSource dialSource, string nameFromCallList = "")
		{
			StartCall(dialString, item, false, dialSource, false, nameFromCallList);
		}

		public static void StartCall(string dialString, CallListItem item, bool noSpeedDial, DialSource dialSource, string nameFromCallList)
		{
			StartCall(dialString, item, noSpeedDial, dialSource, false, nameFromCallList);
		}

		/// <summary>
		/// Checks run in this order: app restrictions, remote interpreter connection, contact
		/// resolution, network, MyPhone lookup, self call, required CIR call, call count, SignMail
		/// recording, IP address in network mode, dial-string validity, and finally the dial under
		/// the lock. The method is async void, so callers do not wait for it.
		/// </summary>
		public static async  void StartCall(string dialString, CallListItem item, bool noSpeedDial, DialSource dialSource, bool forceEncryption, string nameFromCallList)
		{
			// The listed dial strings are exempt from the restriction on dialing while app
			// downloads are active.
			if (dialString != "18005550100" && dialString != "911" && dialString != CoreServicesModel.DialStringCIR && DialogPresenter.AnyAppRestrictedItemsActive())
			{
				NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.CANT_CALL_APPS_BEING_DOWNLOADED));
				return;
			}

			if (PropertyManager.UserInterfaceMode.Value == InterfaceMode.RemoteInterpreter && ConferenceManager.VRCLIsConnected)
			{
				// Returns without any message while the remote interpreter link is connected.
				return;
			}

			// A missing item is looked up by number; a non-private contact is looked up again by
			// number and name; a private contact is kept as given.
			if (item == null)
			{
				item = CallListManager.Instance.ContactList.FindMatchingNumber(dialString);
			}
			else if (item.Type != CallListType.PrivateContact)
			{
				item = CallListManager.Instance.ContactList.FindMatchingNumber(dialString, item.Name);
			}

			string relayLanguage = (item?.RelayLanguage ?? RelayLanguagePreference);

			if (!NetworkInterface.GetIsNetworkAvailable())
			{
				//make user aware of no network
				var title = Localize.GetString(LocalizationNames.VPN_TITLE);
				await MessageBoxEx.Show(Localize.GetString(LocalizationNames.NO_NETWORK_AVAILABLE), title);
			}
			else
			{
				var tempDialString = dialString;
				bool myphoneEndpointDeallOnCalled = false;
				// Determine if the call is to a MyPhone Endpoint Description
				if (CoreServicesModel.IsMyPhoneEnabled && CoreServicesModel.IsOneOfMyNumbers(dialString))
				{
					// Here item may still be null if no contact matched, and then the name
					// is not set.
					if (item != null)
					{
						item.Name = CoreServicesModel.UserAccountInfo.RingGroupName;
					}
					// On success tempDialString receives the looked-up number while dialString
					// keeps the description, which is why the validity check below also accepts
					// endpoint descriptions.
					myphoneEndpointDeallOnCalled = CoreServicesModel.LookupMyPhonePrivateNumberByDescription(dialString, ref tempDialString);
				}

				if (!myphoneEndpointDeallOnCalled)
				{
					// In every other case the cleaned string is used both for the checks and for
					// dialing.
					dialString = TextUtilities.CleanDialString(dialString);
					tempDialString = dialString;
				}

				// Compared after the MyPhone lookup, so a description that resolves to the local
				// number is also refused.
				if (CoreServicesModel.UserAccountInfo != null && tempDialString == CoreServicesModel.UserAccountInfo.LocalNumber)
				{
					NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.SELF_CALL));
				}
				else if (CallCirNondismissablePresenter.Instance.IsCallRequired
						 && !(tempDialString == "911" || tempDialString == "18005550100" || tempDialString == CoreServicesModel.DialStringCIR || tempDialString == "611" || tempDialString == "18005550101" || tempDialString == "18005550102"))
				{
					// While the CIR call is required, only the fixed list of dial strings above
					// may be called.
					var title = Localize.GetString(LocalizationNames.UPLOAD_INCALL_VIEW);
					NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.CALL_CIR_FIRST), title);
				}
				else
				{
					if (ActiveCall != null && ActiveCall.State == CallState.Incoming)
					{
						// An incoming call sitting in the active slot is hung up before the new
						// dial.
						ActiveCall.BeginHangUp();
					}

					// don't allow the user to dial 911 if there is already an active call.
					// Just too messy to do.
					if (CallCount > 1 || (ActiveCall != null && !ActiveCall.IsHoldable))
					{
						if (ActiveCall != null)
						{
							Logger.TraceError("ActiveCall.State: \"" + ActiveCall.State.ToString() + "\"");
						}
						// CallCount counts filled slots, so for example an active call plus a held
						// call gives 2 and the dial is refused; a non-holdable active call is also
						// refused.
						NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.SINGLE_CALL_ONLY));
					}
					else if (NavigationPresenter.IsPsmgRecordingWindowShowing)
					{
						NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.NO_DIALING_SIGNMAIL_INPROGRESS));
					}
					else if (PropertyManager.GetPropertyBool("InNetworkMode", false) && Validator.ValidateIPAddress(dialString))
					{
						NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.NO_IP_ADDRESSES_IN_NETWORK_MODE));
					}
					else
					{
						//Check to be sure that the string is numeric and of the right length
						if (ConferenceManager.IsDialStringValid(dialString)
							|| CoreServicesModel.IsMyPhoneEndpointDescription(dialString)
							|| Validator.ValidateDialStringUri(dialString)
							|| Validator.ValidateDomainName(dialString))
						{
							// The outgoing and active slots are checked again under the lock, so a
							// second dial cannot start while one is already pending.
							lock (switchCallsLock)
							{
								//only one call at a time
								if ((OutGoingCall == null) && ((ActiveCall == null) || (ActiveCall.IsHoldable == true)))
								{
									// item.RelayLanguage may be overridden by contacts...
									OutGoingCall = ConferenceManager.DialCall(dialString, relayLanguage, dialSource, forceEncryption, nameFromCallList);

									if (ActiveCall != null)
									{
										// The current active call is remembered so that the
										// disconnect handler resumes it when any call ends.
										holdCandidate = ActiveCall;
									}
								}
								else
								{
									Console.WriteLine("More than one outgoing call is not allowed");
								}
							}
						}
						else
						{
							// An invalid dial string from the grid with speed-dial results calls
							// the first result, unless noSpeedDial is set.
							if (!noSpeedDial && MainWindowPresenter.MainWindowVM.HasSpeedDialResults && dialSource == DialSource.Grid)   //if we hit the grid and have results, then dial first result
							{
								MainWindowPresenter.MainWindowVM.CallFirstSpeedDialItem();
							}
							else
							{
								NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.CALLERID_NO_MATCH));
							}
						}
					}
				}
			}
		}

		public static void SendSignMail(string dialString, string callListName, DialSource dialSource)
		{
			// CanSendDirectSignMail has already shown its own message when it returns false.
			if (!CanSendDirectSignMail())
			{
				return;
			}

			if (ActiveCall != null)
			{
				if (ActiveCall.IsHoldable)
				{
					// The active call is only recorded as holdCandidate here; Hold() is not called
					// on it.
					holdCandidate = ActiveCall;
					OutGoingCall = MessageViewer.SendSignMail(dialString, callListName, dialSource);
				}
				else
				{
					NavigationPresenter.ShowMessage(Localize.GetString(LocalizationNames.CANT_HOLD_CALL_FOR_SIGNMAIL), DefaultSignMailErrorTitle);
				}
			}
			else
			{
				OutGoingCall = MessageViewer.SendSignMail(dialString, callListName, dialSource);
			}
		}

		public static bool CanSendDirectSignMail()
		{
			// Each refusal shows its reason with the SignMail error title before returning false.
			if (VideoPhoneEngine.Instance.BlockCallerID)
			{
				NavigationPresenter.ShowMessage(Localize.GetString(LocalizationNames.CANNOT_SEND_SIGNMAIL_CALLERIDBLOCKED), DefaultSignMailErrorTitle);
				return false;
			}

			if (CallCount > 1)
			{
				NavigationPresenter.ShowMessage(Localize.GetString(LocalizationNames.CANNOT_TRANSFER_BECAUSE_HAVE_TWO_CALLS), DefaultSignMailErrorTitle);
				return false;
			}

			return true;
		}

		public static void AnswerIncomingCall(Call call, bool izWithPrivacy)
		{
			// Saved before privacy is turned on, so the revert restores the state from before
			// answering.
			_preCallVideoPrivacy = VideoPrivacy;
			if (izWithPrivacy)
			{
				SetLocalVideoPrivacy(true);
			}

			AppUtils.DebugOutput(string.Format("Calling Incoming_Call.Answer(): {0}   {1}", call.RemoteName, call.DialString));
			call.Answer();

			// Each setter raises CallCountChanged, so between these two lines the count briefly
			// includes the call twice.
			AnsweredCall = call;
			IncomingCall = null;
		}

		public static Call IncomingCall
		{
			get { return _incomingCall; }
			// Raises CallCountChanged on every assignment, even when the value is unchanged;
			// OutGoingCall and AnsweredCall behave the same way.
			set
			{
				_incomingCall = value;
				CallCountChanged?.Invoke(CallCount);
			}
		}

		public static Call OutGoingCall
		{
			get { return _outGoingCall; }
			set
			{
				_outGoingCall = value;
				CallCountChanged?.Invoke(CallCount);
			}
		}

		public static Call AnsweredCall
		{
			get { return _answeredCall; }
			set
			{
				_answeredCall = value;
				CallCountChanged?.Invoke(CallCount);
			}
		}

		public static Call ActiveCall
		{
			get { return _activeCall; }
			set
			{
				// AnsweredCall is cleared on every assignment, even a repeated one, while the
				// change and count events fire only when the active call really changes.
				AnsweredCall = null;
				if (_activeCall != value)
				{
					CallChangedEventArgs args = new CallChangedEventArgs(_activeCall, value);

					_activeCall = value;

					ActiveCallChanged?.Invoke(args);
					CallCountChanged?.Invoke(CallCount);
				}
			}
		}

		public static Call CallOnHold
		{
			get { return _callOnHold; }
			set
			{
				if (_callOnHold != value)
				{
					// The event arguments carry both the previous and the new held call.
					CallChangedEventArgs args = new CallChangedEventArgs(_callOnHold, value);

					_callOnHold = value;

					CallOnHoldChanged?.Invoke(args);
					CallCountChanged?.Invoke(CallCount);
				}
			}
		}

		private static IEnumerable<Call> Calls
		{
			get
			{
				// Fixed slot order with nulls skipped; one call in two slots is yielded twice, so
				// active A plus held A gives a CallCount of 2.
				var calls = new[] { IncomingCall, OutGoingCall, ActiveCall, AnsweredCall, CallOnHold };
				foreach (var call in calls)
				{
					if (call != null)
					{
						yield return call;
					}
				}
			}
		}

		static public int CallCount
		{
			get
			{
				return Calls.Count();
			}
		}

		/// <summary>
		/// Static start values; the error paths above overwrite DefaultSignMailErrorMessage at run
		/// time.
		/// </summary>
		public static string DefaultSignMailErrorTitle = Localize.GetString(LocalizationNames.UPLOAD_ERROR);
		public static string DefaultSignMailErrorMessage = Localize.GetString(LocalizationNames.UPLOAD_DIALOG_TITLE);

		public static void AnswerWithHold()
		{
			lock (switchCallsLock)
			{
				// Does nothing without an incoming call; the incoming slot stays filled beside
				// AnsweredCall until the connecting handler clears it.
				if (IncomingCall != null)
				{
					CallOnHold = ActiveCall;
					ActiveCall.Hold();
					IncomingCall.Answer();
					AnsweredCall = IncomingCall;
				}
			}
		}

		public static void AnswerWithHangUp()
		{
			// The hang-up is started without waiting, and the incoming call is answered right
			// after it without video privacy.
			ActiveCall.BeginHangUp();
			AnswerIncomingCall(IncomingCall, false);
		}


		public static void PutCallOnHold_ResumeCallNowOnHold()
		{
			lock (switchCallsLock)
			{
				if (CallOnHold != null)
				{
					// Swap: the held call is captured before the hold slot is overwritten, then
					// the active call is held and the captured call is resumed into the active
					// slot.
					Call holdCall = CallOnHold;         // track hold call
					ActiveCall.Hold();
					CallOnHold = ActiveCall;
					holdCall.Resume();
					ActiveCall = holdCall;
				}
			}
		}

		public static void DeclineIncomingCall()
		{
			if (IncomingCall != null)
			{
				// The slot is not cleared here; the reject is started and the missed-call count
				// update is raised.
				IncomingCall.BeginReject();
				CoreServicesModel.RaiseUpdateMissedCallCount();
			}
		}

		public static void HangupAllCalls()
		{
			// Starts each hang-up without clearing slots; the disconnect handler empties them as
			// each call ends.
			if (OutGoingCall != null)
			{
				OutGoingCall.HangUp();
			}

			if (IncomingCall != null)
			{
				DeclineIncomingCall();
			}

			if (CallOnHold != null)
			{
				CallOnHold.HangUp();
			}

			if (ActiveCall != null)
			{
				ActiveCall.HangUp();
			}
		}

		internal static async Task HangupAllCallsAndWait()
		{
			// Runs on the thread pool and awaits each hang-up or reject in turn before checking
			// the next slot.
			await Task.Run(async () =>
			{
				if (OutGoingCall != null)
				{
					await OutGoingCall.HangUp();
				}

				if (IncomingCall != null)
				{
					await IncomingCall.Reject();
					CoreServicesModel.RaiseUpdateMissedCallCount();
				}

				if (CallOnHold != null)
				{
					await CallOnHold.HangUp();
				}

				if (ActiveCall != null)
				{
					await ActiveCall.HangUp();
				}
			});
		}

		private static void RemoveCallObject(Call ipCall)
		{

			// Matches on InstanceId rather than on the reference.
			if ((ActiveCall != null) && (ActiveCall.InstanceId == ipCall.InstanceId))
			{
				ActiveCall = null;
			}
		}


		public static void Clear()
		{
			RecordingSignMail = false;
		}

		public static void RemoteCameraNudge()
		{
			if (ActiveCall != null)
			{
				ActiveCall.RemoteLightRingFlash();
			}
		}

		public static void Shutdown()
		{
			// Mirrors Initialize; _initialized stays true, so a later Initialize call does not
			// subscribe the handlers again.
			USBLightControl.Teardown();
			Call.CallIncoming -= ConferenceManager_IncomingCall; //Incoming call
			Call.CallDialing -= CallDialing; //Dialing a number
			Call.CallConnecting -= ConferenceManager_Conferencing; //OK was pressed on incoming

			VideoLink.RemoteVideoPrivacyEvent -= ConferenceManager_RemoteVideoPrivacyChanged;
			VideoLink.LocalVideoPrivacyEvent -= ConferenceManager_LocalVideoPrivacyChanged;
			Call.CallResumedLocally -= ConferenceManager_CallLocalResumed;
			Call.CallDisconnected -= ConferenceManager_CallDisconnected;
			Call.CallLeaveMessage -= ConferenceManager_LeaveMessage;
			Call.CallTransferring -= ConferenceManager_CallTransferred;
			Call.CallRedirected -= ConferenceManager_CallRedirected;
			ConferenceManager.LocalLightRingFlash -= ConferenceManager_LocalLightRingFlash;
			Call.CallContinueDial -= OnCallContinueDial;
			MessageViewer.DirectSignMailError -= OnDirectSignMailError;
			MessageViewer.DirectSignMailToSelfError -= OnDirectSignMailToSelfError;

			Clear();
		}

		internal static void EnqueueNextCall(string phoneNumber)
		{
			// The number is not used; this only reports that phone conferencing is not supported.
			NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.PHONE_CONFERENCING_NOT_SUPPORTED));
		}

		public delegate void AnswerIncomingCallDelegate(bool izWithPrivacy);
		public delegate void AnswerWithHangUpDelegate();

		public delegate void AnswerWithHoldDelegate();

		public delegate void CallDisconnectedDelegate(CallResult ieCallResult);

		public delegate void CallEnded(bool izWasActive);
		public delegate void CallerID();
		public delegate void CallWindows();

		public delegate void DeclineIncomingCallDelegate();
		public delegate void HangupIncomingCallDelegate(Call ipCall);
		public delegate void PutCallOnHold_ResumeCallNowOnHoldDelegate();
		public delegate void ReceivedFrame(IntPtr frame, int width, int height);
		public delegate void ReceiveCodecSize(int inWidth, int inHeight);

		public delegate void UpdateBlockIncomingCalls(bool block);
		public delegate void UpdateCallWaitingAlert();
		public delegate void UpdateInboundDataRate(int frameRate, int dataRate, int inPerCentPacketLoss);
		public delegate void UpdateLocalVideoStatus(VideoStatus ieLocalVideoStatus);
		public delegate void UpdateOutboundDataRate(int frameRate, int dataRate, int inPerCentPacketLoss);
		public delegate void UpdateRemoteVideoStatus(VideoStatus ieRemoteVideoStatus);
		public delegate void UpdateSignMailFrame();
		/// <summary>
		/// Signature shared by AnnounceLocalVideoPrivacy and AnnounceRemoteVideoPrivacy.
		/// </summary>
		public delegate void UpdateVideoPrivacy(bool isEnabled);
		public delegate void VideoCaptureSize(int inWidth, int inHeight);
	}
}
