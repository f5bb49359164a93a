/*
 * Backs the Support page with fixed commands for guides, patents and support calls, plus a version
 * label and an update check. The check only reads UpdateModel. It shows the outcome in
 * UpdateVersionText and, when an update has been downloaded, asks the user before starting the
 * installer.
 */
using System;
using System.Windows.Input;
using Common;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Settings
{
	/// <summary>
	/// The Support page: user guides, patents, technical support, customer care, 911, the
	/// version and the update check.
	/// </summary>
	public class HelpSettingsVM : Common.ViewModels.ViewModelBase
	{
		private string _updateVersionText;

		public HelpSettingsVM()
		{
			CheckForUpdatesCommand = new BasicCommand(CheckForUpdates);
		}

		public ICommand UserGuidesCommand { get; } = new UserGuidesCommand();
		public ICommand PatentInformationCommand { get; } = new PatentInformationCommand();
		public ICommand CallTechSupportCommand { get; } = new CallTechSupportCommand();
		public ICommand CallCIRCommand { get; } = new CallCIRCommand();
		public ICommand Call911Command { get; } = new Call911Command();
		public ICommand CheckForUpdatesCommand { get; private set; }

		/// <summary>
		/// Built on every read: the localized label, a space, then the current version.
		/// </summary>
		public string VersionText => Localize.GetString(LocalizationNames.SupportSettingsVersionLabel) + " " + UpdateModel.CurrentVersion;

		public string UpdateVersionText
		{
			get => _updateVersionText;
			// Raises the change on every set, even when the text is unchanged.
			set { _updateVersionText = value; OnPropertyChanged("UpdateVersionText"); }
		}

		/// <summary>
		/// Offers a downloaded update for installation; otherwise reports the version is current.
		/// </summary>
		private async void CheckForUpdates()
		{
			gardaLia.Managers.TelemetryManager.Instance.SettingItemClicked("Check For Updates");
			if (!UpdateModel.UpdateIsAvailable)
			{
				UpdateVersionText = Localize.GetString(LocalizationNames.SupportSettingsAppCurrent);
				return;
			}
			UpdateVersionText = Localize.GetString(LocalizationNames.SupportSettingsUpdateAvailable) + " " + UpdateModel.DownloadedVersion;
			// The format's first placeholder receives the current version and the second the
			// downloaded one.
			string message = String.Format(Localize.GetString(LocalizationNames.SetupReady), UpdateModel.CurrentVersion, UpdateModel.DownloadedVersion);
			// The installer runs only on confirmation; declining leaves the text announcing the
			// available update.
			if (await MessageBoxEx.ShowConfirmation(message, Localize.GetString(LocalizationNames.SetupCaption)))
				UpdateModel.Run_selrazoInstallSetup();
		}
	}
}
