/*
 * Keeps a working copy of the General page's values in private fields: Load fills them from
 * PropertyManager and the engine, and Save writes them back. Each setter goes through Set or the
 * Theme setter, which report through OnSettingChanged only when the value actually differs. Some
 * stored forms are translated: anonymous callers are stored as a block flag, Spanish as the "ES"
 * code, and secure call as a SecureCallMode. Save writes several values only when they differ from
 * what is stored. The two commands act at once, outside Load and Save.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Common;
using gardaLia.Engine;

namespace gardaLia.ViewModels.Settings
{
	/// <summary>
	/// The General page: ringer, call waiting, caller ID blocking, anonymous callers, Spanish,
	/// start-up and close behaviour, H.265, secure calls and theme. Values are held here until Save
	/// writes them to PropertyManager.
	/// </summary>
	public class GeneralSettingsVM : SettingsCategory
	{
		/// <summary>
		/// Load writes these fields directly, bypassing Set, so loading raises no setting-changed
		/// reports.
		/// </summary>
		private bool _audioRinger, _callWaiting, _blockCallerID, _allowAnonymous, _spanish, _openOnStartup, _minimizeOnClose, _h265, _secureCall;
		private string _theme;

		public GeneralSettingsVM()
		{
			SetupInternetDialCommand = new BasicCommand(SetupInternetDial);
			RestoreWindowSizesCommand = new BasicCommand(RestoreWindowSizes);
			// Load runs at construction, so the page opens showing the stored values.
			Load();
		}

		public bool AudioRingerEnabled { get => _audioRinger; set => Set(ref _audioRinger, value); }
		public bool CallWaitingEnabled { get => _callWaiting; set => Set(ref _callWaiting, value); }
		public bool BlockCallerID { get => _blockCallerID; set => Set(ref _blockCallerID, value); }
		public bool AllowAnonymousCallers { get => _allowAnonymous; set => Set(ref _allowAnonymous, value); }
		public bool SpanishFeatures { get => _spanish; set => Set(ref _spanish, value); }
		public bool OpenOnStartup { get => _openOnStartup; set => Set(ref _openOnStartup, value); }
		public bool MinimizeOnClose { get => _minimizeOnClose; set => Set(ref _minimizeOnClose, value); }
		public bool EnableH265 { get => _h265; set => Set(ref _h265, value); }
		public bool SecureCall { get => _secureCall; set => Set(ref _secureCall, value); }

		public string Theme
		{
			get => _theme;
			set
			{
				if (_theme != value)
				{
					_theme = value;
					// Theme reports its own text, whereas the boolean setters report "True" or
					// "False" through ToString.
					OnSettingChanged(value, nameof(Theme), nameof(Theme));
				}
			}
		}

		/// <summary>
		/// Caller ID blocking is offered only when the account allows it.
		/// </summary>
		public bool IsBlockCallerIDAllowed => PropertyManager.IsBlockCallerIDEnabled.Value;

		/// <summary>
		/// The stored names of the themes, in the order they are offered.
		/// </summary>
		public static readonly string[] ThemeNames = { "Selrazo", "System", "HighContrastLight", "HighContrastDark" };

		public List<string> Themes { get; } = new List<string>(ThemeNames);

		public ICommand SetupInternetDialCommand { get; private set; }
		public ICommand RestoreWindowSizesCommand { get; private set; }

		/// <summary>
		/// CallerMemberName fills name with the calling property's name, for example "EnableH265",
		/// and it is passed twice to OnSettingChanged.
		/// </summary>
		private void Set(ref bool field, bool value, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
		{
			if (field != value)
			{
				field = value;
				OnSettingChanged(value.ToString(), name, name);
			}
		}

		/// <summary>
		/// Reads the stored values into the backing fields, so loading is not logged as a change.
		/// </summary>
		public void Load()
		{
			_audioRinger = PropertyManager.AudioRingerEnabled.Value;
			_callWaiting = PropertyManager.CallWaitingEnabled.Value;
			_blockCallerID = VideoPhoneEngine.Instance.BlockCallerID;
			// The stored flag blocks anonymous callers, so it is inverted: stored true gives
			// AllowAnonymousCallers false.
			_allowAnonymous = !PropertyManager.IsBlockAnonymousCallerIDEnabled.Value;
			// Any code other than exactly "ES", including empty, reads as off.
			_spanish = PropertyManager.SpanishFeatures.Value == "ES";
			_openOnStartup = PropertyManager.OpenOnStartup.Value;
			_minimizeOnClose = PropertyManager.MinimizeOnClose.Value;
			_h265 = PropertyManager.EnableH265.Value;
			// Only Secure reads as on. Save writes NotPreferred for off, so any other stored mode
			// becomes NotPreferred when saved with the box off.
			_secureCall = PropertyManager.SecureCallMode.Value == SecureCallMode.Secure;
			_theme = PropertyManager.Theme.Value;
			// A missing or empty stored theme shows as the first name, "Selrazo".
			if (string.IsNullOrEmpty(_theme))
				_theme = ThemeNames[0];
			// An empty name announces that every property changed, refreshing all bindings after
			// the fields were set directly.
			OnPropertyChanged(string.Empty);
		}

		/// <summary>
		/// Writes the values to PropertyManager; OpenOnStartup's own change handler updates the
		/// registry. Always returns true.
		/// </summary>
		public bool Save()
		{
			PropertyManager.AudioRingerEnabled.Value = AudioRingerEnabled;
			PropertyManager.CallWaitingEnabled.Value = CallWaitingEnabled;
			// Call waiting and anonymous blocking are followed by Send on every save, whether or
			// not they changed.
			PropertyManager.CallWaitingEnabled.Send();
			// The engine is written only when the account allows blocking and the value differs;
			// otherwise the page's choice is not applied.
			if (IsBlockCallerIDAllowed && VideoPhoneEngine.Instance.BlockCallerID != BlockCallerID)
				VideoPhoneEngine.Instance.BlockCallerID = BlockCallerID;
			PropertyManager.IsBlockAnonymousCallerIDEnabled.Value = !AllowAnonymousCallers;
			PropertyManager.IsBlockAnonymousCallerIDEnabled.Send();
			// Off is stored as an empty string.
			string spanish = SpanishFeatures ? "ES" : "";
			if (PropertyManager.SpanishFeatures.Value != spanish)
				PropertyManager.SpanishFeatures.Value = spanish;
			if (PropertyManager.OpenOnStartup.Value != OpenOnStartup)
				PropertyManager.OpenOnStartup.Value = OpenOnStartup;
			PropertyManager.MinimizeOnClose.Value = MinimizeOnClose;
			PropertyManager.EnableH265.Value = EnableH265;

			SecureCallMode mode = SecureCall ? SecureCallMode.Secure : SecureCallMode.NotPreferred;
			// Only a changed mode is stored and passed to ConferenceManager, so saving unchanged
			// settings makes no conference call.
			if (PropertyManager.SecureCallMode.Value != mode)
			{
				PropertyManager.SecureCallMode.Value = mode;
				ConferenceManager.SetSecureCallMode(mode);
			}

			// Uses the same fallback as Load, so an empty stored theme with "Selrazo" selected is
			// left as it is. An empty Theme is never written.
			string storedTheme = string.IsNullOrEmpty(PropertyManager.Theme.Value) ? ThemeNames[0] : PropertyManager.Theme.Value;
			if (!string.IsNullOrEmpty(Theme) && Theme != storedTheme)
				PropertyManager.Theme.Value = Theme;
			return true;
		}

		private async void SetupInternetDial()
		{
			gardaLia.Managers.TelemetryManager.Instance.SettingItemClicked("Internet Dial Setup");
			// Telemetry is recorded before launching, so the click is logged whatever the launch
			// does.
			await global::Windows.System.Launcher.LaunchUriAsync(new Uri(PropertyManager.InternetDialSetupUrl.Value));
		}

		private void RestoreWindowSizes()
		{
			gardaLia.Managers.TelemetryManager.Instance.SettingItemClicked("Restore Window Sizes");
			// Stored window sizes are reset first, then open windows return to their default
			// sizes.
			Common.Settings.TordelorSettings.ResetWindowSizes();
			gardaLia.Views.Windows.BaseWindow.RestoreDefaultWindowSizes();
		}

		public override string ToString()
		{
			// Uses the base class's Description.
			return Description;
		}
	}
}
