/*
 * Keeps the in-call window in step with CallServicesModel. On construction and on every
 * active-slot, held-slot or call-count event, UpdateCalls re-reads the slots and builds a new
 * VideoCallVM only for a call that changed; the ActiveCall setter moves the shared-text and
 * transfer handlers to the new call. The view mode decides which video pane object exists and is
 * saved as an integer property. Local edits are sent as they happen, saved texts are sent whole,
 * and received text is shown with its backspaces applied. Dispose unhooks the model events and
 * releases the wrappers and the pane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.Models;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.Phonebook.Panels;
using gardaLia.ViewModels.Settings;
using gardaLia.ViewModels.SharedText;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.CallWindow
{
	/// <summary>
	/// View model of the in-call window. It follows the calls CallServicesModel holds (the active
	/// or dialing call and the call on hold), the video layout and self view, shared text, and the
	/// in-call menu: switch calls, transfer, add call, DTMF keypad, saved texts and share
	/// contact.
	/// </summary>
	public class VideoCallWindowVM : ViewModelBase
	{
		/// <summary>
		/// Stored by number under "VideoCallWindowNormalPerspective".
		/// </summary>
		public enum ViewModes
		{
			/// <summary>
			/// The constructor and ChangeViewMode cast these to and from the stored int, so
			/// renumbering would change how a choice already saved is read back.
			/// </summary>
			Standard = 0,
			SideBySide = 1,
			Full = 2
		}

		public enum SelfViewPositions
		{
			/// <summary>
			/// The order matters: ChangeSelfViewPositionCmd steps through these by value, so
			/// BottomRight goes to BottomLeft, then TopLeft, then TopRight, and back.
			/// </summary>
			BottomRight,
			BottomLeft,
			TopLeft,
			TopRight
		}

		private const string NormalPerspectiveProperty = "VideoCallWindowNormalPerspective";

		/// <summary>
		/// The call the window was opened for; UpdateCalls falls back to it only when no slot has a
		/// call and no wrapper exists yet.
		/// </summary>
		private readonly Call _firstCall;
		private VideoCallVM _activeCall;
		private VideoCallVM _callOnHold;
		private ViewModes _viewMode;
		private VideoPaneVM _videoPane;
		private SelfViewPositions _selfViewPosition;
		private bool _isSelfViewHidden;
		private bool _isJoining;
		private bool _videoPrivacy;
		private bool _remoteVideoPrivacy;
		private bool _isDtmfKeypadDisplayed;
		private bool _sendingSavedText;
		private string _localSharedText = string.Empty;
		private string _remoteSharedText = string.Empty;
		private CallerIDButtonVM _callWaitingCallerID;
		private IList<string> _savedTexts;
		/// <summary>
		/// The select-contact view model already hooked to ShareContact, kept so the handler is
		/// added once per instance and removed in Dispose.
		/// </summary>
		private SelectContactVM _selectContactVM;

		public VideoCallWindowVM(Call call)
		{
			_firstCall = call;
			_videoPrivacy = CallServicesModel.VideoPrivacy;
			_remoteVideoPrivacy = CallServicesModel.RemoteVideoPrivacy;
			// Falls back to Standard (0). A stored 1 gives SideBySide; an int with no named value
			// still casts without error, and UpdateLayout then treats it like Standard or Full.
			_viewMode = (ViewModes)PropertyManager.GetPropertyInt(NormalPerspectiveProperty, (int)ViewModes.Standard);
			// A snapshot of the saved texts; it is refreshed only when the editor raises Saved.
			_savedTexts = CoreServicesModel.SavedTextSettings.GetAll().ToList();

			ToggleSelfViewCmd = new RelayCommand(x =>
			{
				IsSelfViewHidden = !IsSelfViewHidden;
				TelemetryManager.Instance.InCallUsage("Self view", IsSelfViewHidden ? "hidden" : "shown");
			});
			// Wraps by value: TopRight is 3, 3 + 1 = 4, and 4 % 4 = 0 gives BottomRight again.
			ChangeSelfViewPositionCmd = new RelayCommand(x => SelfViewPosition = (SelfViewPositions)(((int)SelfViewPosition + 1) % 4));
			StandardViewCmd = new RelayCommand(x => ChangeViewMode(ViewModes.Standard));
			SideBySideViewCmd = new RelayCommand(x => ChangeViewMode(ViewModes.SideBySide));
			FullViewCmd = new RelayCommand(x => ChangeViewMode(ViewModes.Full));
			SwitchCallsCmd = new RelayCommand(x => SwitchCalls(), x => CallOnHold != null);
			TransferCmd = new RelayCommand(x => Transfer(), x => CanTransfer);
			AddCallCmd = new RelayCommand(x => AddCall(), x => CanAddCall);
			ToggleDtmfKeypadCmd = new RelayCommand(x => IsDtmfKeypadDisplayed = !IsDtmfKeypadDisplayed, x => IsDtmfEnabled);
			// SendDtmf also ignores null or empty digits, so a parameter-less execution has no
			// effect.
			SendDtmfCmd = new RelayCommand<string>(SendDtmf, x => ActiveCall != null && IsDtmfEnabled);
			SendSavedTextCmd = new RelayCommand<string>(SendSavedText, x => ActiveCall != null && IsSharedTextEnabled);
			ClearSharedTextCmd = new RelayCommand(x => LocalSharedText = string.Empty);
			EditSavedTextsCmd = new RelayCommand(x => EditSavedTexts());
			ShareContactCmd = new RelayCommand(x => SelectContactToShare(), x => ActiveCall != null);

			// Both run before the model events are subscribed, so the first state comes from a
			// direct read of the slots, not from an event.
			UpdateCalls();
			UpdateLayout();

			// Both slot events share one handler because UpdateCalls re-reads both slots anyway.
			CallServicesModel.ActiveCallChanged += OnCallSlotChanged;
			CallServicesModel.CallOnHoldChanged += OnCallSlotChanged;
			CallServicesModel.CallCountChanged += OnCallCountChanged;
			CallServicesModel.AnnounceRemoteVideoPrivacy += OnRemoteVideoPrivacy;
		}

		#region Commands

		public ICommand ToggleSelfViewCmd { get; private set; }
		public ICommand ChangeSelfViewPositionCmd { get; private set; }
		public ICommand StandardViewCmd { get; private set; }
		public ICommand SideBySideViewCmd { get; private set; }
		public ICommand FullViewCmd { get; private set; }
		public ICommand SwitchCallsCmd { get; private set; }
		public ICommand TransferCmd { get; private set; }
		public ICommand AddCallCmd { get; private set; }
		public ICommand ToggleDtmfKeypadCmd { get; private set; }
		public ICommand SendDtmfCmd { get; private set; }
		public ICommand SendSavedTextCmd { get; private set; }
		public ICommand ClearSharedTextCmd { get; private set; }
		public ICommand EditSavedTextsCmd { get; private set; }
		public ICommand ShareContactCmd { get; private set; }

		#endregion

		#region Calls

		/// <summary>
		/// The call the window is about: the connected call, else the call being dialed or answered.
		/// It keeps the last call once all slots are empty, so the window can read its final state.
		/// </summary>
		public VideoCallVM ActiveCall
		{
			get { return _activeCall; }
			private set
			{
				if (_activeCall != value)
				{
					// The window owns every wrapper it creates: the old one loses the shared-text
					// and transfer handlers added here, and disposing it detaches its own status
					// handlers.
					if (_activeCall != null)
					{
						UnsubscribeCall(_activeCall.Call);
						_activeCall.Dispose();
					}

					_activeCall = value;

					if (_activeCall != null)
					{
						SubscribeCall(_activeCall.Call);
						// Loads what the new call has already received, so after a switch the
						// remote box shows that call's text, with backspaces applied.
						RemoteSharedText = Displayed(_activeCall.Call.RemoteSharedText);
					}

					OnPropertyChanged(nameof(ActiveCall));
				}
			}
		}

		public VideoCallVM CallOnHold
		{
			get { return _callOnHold; }
			private set
			{
				if (_callOnHold != value)
				{
					// Only the replaced wrapper is disposed; the held call never gets shared-text
					// or transfer handlers, only the active call does.
					_callOnHold?.Dispose();
					_callOnHold = value;
					OnPropertyChanged(nameof(CallOnHold));
					OnPropertyChanged(nameof(IsCallOnHold));
				}
			}
		}

		public bool IsCallOnHold
		{
			get { return CallOnHold != null; }
		}

		public CallerIDButtonVM CallWaitingCallerID
		{
			get { return _callWaitingCallerID; }
			set
			{
				if (_callWaitingCallerID != value)
				{
					_callWaitingCallerID = value;
					OnPropertyChanged(nameof(CallWaitingCallerID));
				}
			}
		}

		public bool IsJoining
		{
			get { return _isJoining; }
			set
			{
				if (_isJoining != value)
				{
					_isJoining = value;
					OnPropertyChanged(nameof(IsJoining));
				}
			}
		}

		public bool CanTransfer
		{
			// Transfer and add-call are offered only when exactly one call exists; once a second
			// call is present, both are off.
			get { return ActiveCall != null && CallServicesModel.CallCount == 1 && PropertyManager.CallTransferEnabled.Value && ActiveCall.Call.CanTransfer; }
		}

		public bool CanAddCall
		{
			get { return ActiveCall != null && CallServicesModel.CallCount == 1 && ActiveCall.Call.IsHoldable; }
		}

		private void OnCallSlotChanged(CallChangedEventArgs args)
		{
			UpdateCalls();
		}

		private void OnCallCountChanged(int count)
		{
			UpdateCalls();
			// These depend on CallCount, which the binding cannot observe, so their changes are
			// raised here.
			OnPropertyChanged(nameof(CanTransfer));
			OnPropertyChanged(nameof(CanAddCall));
		}

		/// <summary>
		/// Re-reads the call slots. A wrapper is replaced only when its call changed.
		/// </summary>
		private void UpdateCalls()
		{
			// Order: connected call, then outgoing, then answered; if all are empty, the current
			// wrapper's call is kept, and _firstCall applies only before any wrapper exists.
			// Example: after the last call ends, all three are null, so ActiveCall stays on that
			// ended call.
			Call active = CallServicesModel.ActiveCall ?? CallServicesModel.OutGoingCall ?? CallServicesModel.AnsweredCall
						  ?? ActiveCall?.Call ?? _firstCall;
			if (ActiveCall == null || ActiveCall.Call != active)
			{
				ActiveCall = new VideoCallVM(active);
			}

			Call held = CallServicesModel.CallOnHold;
			// A call found in both slots is shown only as active, so the same call never gets two
			// wrappers.
			if (held == active)
			{
				held = null;
			}

			if (held == null)
			{
				CallOnHold = null;
			}
			else if (CallOnHold == null || CallOnHold.Call != held)
			{
				CallOnHold = new VideoCallVM(held);
			}
		}

		private void SwitchCalls()
		{
			TelemetryManager.Instance.InCallUsage("Switch calls", "");
			// Nothing here changes ActiveCall or CallOnHold; they change only when UpdateCalls
			// runs on a slot or count event.
			CallServicesModel.PutCallOnHold_ResumeCallNowOnHold();
		}

		private void Transfer()
		{
			TelemetryManager.Instance.InCallUsage("Transfer call", "");
			// Relies on ActiveCall being non-null, which CanTransfer requires before the command
			// can run.
			NavigationPresenter.ShowCallTransfer(ActiveCall.Call);
		}

		private void AddCall()
		{
			TelemetryManager.Instance.InCallUsage("Add call", "");
			NavigationPresenter.ShowAddCall();
		}

		/// <summary>
		/// Only the active call is subscribed; each subscription is removed when its wrapper is
		/// replaced or the window is disposed.
		/// </summary>
		private void SubscribeCall(Call call)
		{
			call.SharedTextReceived += OnSharedTextReceived;
			call.ClearSharedText += OnClearSharedText;
			call.TransferFailed += OnTransferFailed;
			call.Transferring += OnTransferring;
		}

		private void UnsubscribeCall(Call call)
		{
			call.SharedTextReceived -= OnSharedTextReceived;
			call.ClearSharedText -= OnClearSharedText;
			call.TransferFailed -= OnTransferFailed;
			call.Transferring -= OnTransferring;
		}

		private void OnTransferFailed(TransferFailedReason reason)
		{
			// Only the active call is subscribed, so at this point it is the call that raised the
			// failure.
			NavigationPresenter.ConferenceManager_TransferFailed(ActiveCall.Call, reason);
		}

		private void OnTransferring()
		{
			// Once the engine starts the transfer, the transfer dialog is closed.
			NavigationPresenter.CloseCallTransferWindow();
		}

		#endregion

		#region Video layout and privacy

		public ViewModes ViewMode
		{
			get { return _viewMode; }
			private set
			{
				if (_viewMode != value)
				{
					_viewMode = value;
					OnPropertyChanged(nameof(ViewMode));
				}
			}
		}

		/// <summary>
		/// The pane the window shows: side by side for that mode, the normal pane for the others.
		/// </summary>
		public VideoPaneVM VideoPane
		{
			get { return _videoPane; }
			private set
			{
				if (_videoPane != value)
				{
					_videoPane?.Dispose();
					_videoPane = value;
					OnPropertyChanged(nameof(VideoPane));
				}
			}
		}

		public bool IsSelfViewHidden
		{
			get { return _isSelfViewHidden; }
			set
			{
				if (_isSelfViewHidden != value)
				{
					_isSelfViewHidden = value;
					OnPropertyChanged(nameof(IsSelfViewHidden));
				}
			}
		}

		public SelfViewPositions SelfViewPosition
		{
			get { return _selfViewPosition; }
			set
			{
				if (_selfViewPosition != value)
				{
					_selfViewPosition = value;
					OnPropertyChanged(nameof(SelfViewPosition));
				}
			}
		}

		public bool VideoPrivacy
		{
			get { return _videoPrivacy; }
			set
			{
				if (_videoPrivacy != value)
				{
					_videoPrivacy = value;
					OnPropertyChanged(nameof(VideoPrivacy));
				}
			}
		}

		public bool RemoteVideoPrivacy
		{
			get { return _remoteVideoPrivacy; }
			private set
			{
				if (_remoteVideoPrivacy != value)
				{
					_remoteVideoPrivacy = value;
					OnPropertyChanged(nameof(RemoteVideoPrivacy));
				}
			}
		}

		public void SetNormalPerspective(ViewModes mode)
		{
			// Only records the mode; UpdateLayout must follow to swap panes, as ChangeViewMode
			// does.
			ViewMode = mode;
		}

		public void UpdateLayout()
		{
			// A pane is rebuilt only when its type must change: Standard and Full share
			// NormalVideoPaneVM, so moving between them keeps the same pane object.
			if (ViewMode == ViewModes.SideBySide)
			{
				if (!(VideoPane is SideBySideVideoPaneVM))
				{
					VideoPane = new SideBySideVideoPaneVM(this);
				}
			}
			else if (!(VideoPane is NormalVideoPaneVM))
			{
				VideoPane = new NormalVideoPaneVM(this);
			}
		}

		private void ChangeViewMode(ViewModes mode)
		{
			TelemetryManager.Instance.InCallUsage("View mode", mode.ToString());
			SetNormalPerspective(mode);
			UpdateLayout();
			// Saved after the layout is applied, as the int the constructor reads back.
			PropertyManager.SetPropertyValue(NormalPerspectiveProperty, (int)mode);
		}

		private void OnRemoteVideoPrivacy(bool isEnabled)
		{
			RemoteVideoPrivacy = isEnabled;
		}

		#endregion

		#region DTMF

		public bool IsDtmfEnabled
		{
			get { return EnabledUserSettingsVM.Instance.IsDtmfEnabled; }
		}

		public bool IsDtmfKeypadDisplayed
		{
			get { return _isDtmfKeypadDisplayed; }
			set
			{
				if (_isDtmfKeypadDisplayed != value)
				{
					_isDtmfKeypadDisplayed = value;
					OnPropertyChanged(nameof(IsDtmfKeypadDisplayed));
				}
			}
		}

		private void SendDtmf(string digits)
		{
			// Null or empty digits are ignored; ActiveCall is used without a null check here, as
			// the command's can-execute already requires it.
			if (!string.IsNullOrEmpty(digits))
			{
				ActiveCall.Call.SendDtmfOnly(digits);
			}
		}

		#endregion

		#region Shared text

		public bool IsSharedTextEnabled
		{
			get { return PropertyManager.IsSharedTextEnabled.Value; }
		}

		/// <summary>
		/// Everything typed into the local shared-text box (bound two-way to its Text).
		/// </summary>
		public string LocalSharedText
		{
			get { return _localSharedText; }
			set
			{
				// Null is stored as empty so IsTextDisplayed can read Length without a null check.
				value = value ?? string.Empty;
				if (_localSharedText != value)
				{
					_localSharedText = value;
					OnPropertyChanged(nameof(LocalSharedText));
					OnPropertyChanged(nameof(IsTextDisplayed));
				}
			}
		}

		/// <summary>
		/// The latest change of the local box as the SharedTextBox reports it: added characters, or one
		/// backspace for each removed character. Each change is sent to the other party at once.
		/// </summary>
		public string SharedText
		{
			// Reads back as empty; only the setter carries data.
			get { return string.Empty; }
			set
			{
				// A report is dropped while a saved text is being appended, when it is empty, or
				// when there is no active call; nothing is buffered for later.
				if (!_sendingSavedText && !string.IsNullOrEmpty(value) && ActiveCall != null)
				{
					ActiveCall.Call.SendText(value, SharedTextSource.Keyboard);
				}
			}
		}

		public string RemoteSharedText
		{
			get { return _remoteSharedText; }
			private set
			{
				value = value ?? string.Empty;
				if (_remoteSharedText != value)
				{
					_remoteSharedText = value;
					OnPropertyChanged(nameof(RemoteSharedText));
					OnPropertyChanged(nameof(IsTextDisplayed));
				}
			}
		}

		public bool IsTextDisplayed
		{
			// True when either box has text; both setters raise it, since both strings feed it.
			get { return LocalSharedText.Length > 0 || RemoteSharedText.Length > 0; }
		}

		public IList<string> SavedTexts
		{
			get { return _savedTexts; }
			private set
			{
				_savedTexts = value;
				OnPropertyChanged(nameof(SavedTexts));
			}
		}

		/// <summary>
		/// A saved text is sent as one piece and added to the local box; the box's own change report
		/// for that addition is not sent again.
		/// </summary>
		private void SendSavedText(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			TelemetryManager.Instance.InCallUsage("Saved text sent", "");
			// Sent before the local box changes, tagged with the SavedText source rather than
			// Keyboard.
			ActiveCall.Call.SendText(text, SharedTextSource.SavedText);
			_sendingSavedText = true;
			try
			{
				LocalSharedText += text;
			}
			finally
			{
				_sendingSavedText = false;
			}
		}

		private void EditSavedTexts()
		{
			SavedTextEditorVM editor = NavigationPresenter.ShowSavedTextEditorWindow();
			// Removing first keeps a single handler if the presenter returns the same editor
			// again; on a new editor, the removal does nothing.
			editor.Saved -= OnSavedTextsSaved;
			editor.Saved += OnSavedTextsSaved;
		}

		private void OnSavedTextsSaved()
		{
			SavedTexts = CoreServicesModel.SavedTextSettings.GetAll().ToList();
		}

		/// <summary>
		/// The engine passes the other party's whole shared text so far.
		/// </summary>
		private void OnSharedTextReceived(string text)
		{
			RemoteSharedText = Displayed(text);
		}

		/// <summary>
		/// Shared text as it reads on screen: each backspace in it removes the character before it.
		/// </summary>
		private static string Displayed(string text)
		{
			StringBuilder shown = new StringBuilder();
			// Example: "cat\b\bow" gives "cow": after c, a, t, two backspaces leave "c", then o
			// and w are added. A backspace on an empty result is dropped, so "\bhi" gives "hi".
			foreach (char c in text ?? string.Empty)
			{
				if (c == '\b')
				{
					if (shown.Length > 0)
					{
						shown.Length--;
					}
				}
				else
				{
					shown.Append(c);
				}
			}

			return shown.ToString();
		}

		private void OnClearSharedText()
		{
			RemoteSharedText = string.Empty;
		}

		#endregion

		#region Share contact

		private void SelectContactToShare()
		{
			SelectContactVM selectContactVM = NavigationPresenter.ShowSelectContactWindow();
			// The handler is attached once per distinct view model, so reopening the same instance
			// does not hook it twice.
			if (_selectContactVM != selectContactVM)
			{
				_selectContactVM = selectContactVM;
				selectContactVM.ContactSelected += ShareContact;
			}
		}

		/// <summary>
		/// Sends the chosen contact to the other party of the active call.
		/// </summary>
		public void ShareContact(CallListItemVM item)
		{
			if (item == null || ActiveCall == null)
			{
				return;
			}

			TelemetryManager.Instance.InCallUsage("Share contact", "");
			// A contact with no phone type is sent with the enum's default value.
			SharedContact contact = new SharedContact
			{
				Name = item.DisplayName,
				DialString = item.DialString,
				NumberType = item.PhoneType ?? default(PhoneNumberType)
			};
			ActiveCall.Call.ShareContact(contact);
		}

		#endregion

		public override void Dispose()
		{
			CallServicesModel.ActiveCallChanged -= OnCallSlotChanged;
			CallServicesModel.CallOnHoldChanged -= OnCallSlotChanged;
			CallServicesModel.CallCountChanged -= OnCallCountChanged;
			CallServicesModel.AnnounceRemoteVideoPrivacy -= OnRemoteVideoPrivacy;

			if (_selectContactVM != null)
			{
				_selectContactVM.ContactSelected -= ShareContact;
			}

			// These setters release what the window owns: the active call's shared-text and
			// transfer handlers are removed, each disposed wrapper unhooks its status events, and
			// the pane is disposed.
			ActiveCall = null;
			CallOnHold = null;
			VideoPane = null;
			base.Dispose();
		}
	}
}
