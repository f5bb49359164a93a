using gardaLia.Engine;
using gardaLia.ViewModels;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;
using gardaLia.Managers;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using gardaLia.Views.ExtensionMethods;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using MS.WindowsAPICodePack.Internal;
using System.Windows;
using gardaLia.Dialogs;

namespace gardaLia.Presenters
{
	// The device stand-in declares a global IPropertyStore struct; this file means the shell's.
	using IPropertyStore = Microsoft.WindowsAPICodePack.Shell.PropertySystem.IPropertyStore;

	/// <summary>
	/// Manages showing Windows 8.0 and above Toasts when events occur.
	/// </summary>
	class ToastPresenter
	{
        /// <summary>
        /// Must match the AppUserModel ID written to the shortcut, or the toast notifier will not
        /// show toasts for this app.
        /// </summary>
        private const string APP_ID = "TordelorCommunications.gardaLia";

		public ToastPresenter()
		{
			// Windows toasts need a Start-menu shortcut that carries the app ID, so one is created
			// up front if it is missing.
			if (Environment.OSVersion.Version >= NavigationPresenter.Windows7Version)
				TryCreateShortcut();
		}

		public void Startup()
		{
			if (Environment.OSVersion.Version >= NavigationPresenter.Windows7Version)
			{
				Call.CallIncoming += OnIncomingCall;
				CallListManager.Instance.CallHistory.CallMissed += OnMissedCall;
			}
		}

		/// <summary>
		/// Unsubscribes under the same version check as Startup, so the handlers are added and
		/// removed as a pair.
		/// </summary>
		public void Shutdown()
		{
			if (Environment.OSVersion.Version >= NavigationPresenter.Windows7Version)
			{
				Engine.Call.CallIncoming -= OnIncomingCall;
				CallListManager.Instance.CallHistory.CallMissed -= OnMissedCall;
			}
		}

		/// <summary>
		/// Creates a minimum "Shortcut" necessary to support hosting toast notifications.
		/// A shortcut containing the updated AppId is placed in the startup menu.
		/// </summary>
		private void TryCreateShortcut()
		{
            string shortcutDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Programs);

			if (Directory.Exists(shortcutDirectory))
			{             
                string shortcutPath = Path.Combine(shortcutDirectory, "selrazo PC.lnk");

				// An existing shortcut is left untouched, even if it carries a different app ID.
				if (!File.Exists(shortcutPath))
				{
					InstallShortcut(shortcutPath);
				}
			}
		}

		/// <summary>
		/// Installs the shortcut.
		/// </summary>
		/// <param name="shortcutPath">The shortcut path.</param>
		private void InstallShortcut(String shortcutPath)
		{
			var executablePath = Process.GetCurrentProcess().MainModule.FileName;
            IShellLinkW newShortcut = (IShellLinkW)new CShellLink();

            ErrorHelper.VerifySucceeded(newShortcut.SetPath(executablePath));
            ErrorHelper.VerifySucceeded(newShortcut.SetArguments(""));

            IPropertyStore newShortcutProperties = (IPropertyStore)newShortcut;

            // The app ID has to be committed to the property store before the file is saved, or
            // the saved shortcut will not carry it.
            using (var propValue = new PropVariant(APP_ID))
            {
                PropertyKey appIdKey = SystemProperties.System.AppUserModel.ID;
                ErrorHelper.VerifySucceeded(newShortcutProperties.SetValue(ref appIdKey, propValue));
                ErrorHelper.VerifySucceeded(newShortcutProperties.Commit());
            }

            IPersistFile shortcutFile = (IPersistFile)newShortcut;
            // VerifySucceeded throws on a failed HRESULT, so a failure here comes out of the
            // constructor.
            ErrorHelper.VerifySucceeded(shortcutFile.Save(shortcutPath, true));
		}

		/// <summary>
		/// Called when an Incoming call event is fired.
		/// Displays a Windows 8.0 Toast anytime we are in TableTop or Softphone mode.
		/// </summary>
		/// <param name="incomingCall">The <see cref="Engine.Call"/> object being incoming.</param>
		private void OnIncomingCall(Call incomingCall)
        {
            // TypeLoadException is ignored, so a missing Windows Runtime toast type only drops the
            // toast.
            try
            {
                if (EnabledUserSettingsVM.Instance.InterfaceModeAllowsNotifications)
                {
                    IncomingCallHelper(incomingCall);
                }
            }
            catch(TypeLoadException)
            {
            }
		}
		private void IncomingCallHelper(Call incomingCall)
		{
			if (incomingCall != null)
			{
				CallerIDButtonVM callerVM = new CallerIDButtonVM(incomingCall);

				ToastTemplateType template = ToastTemplateType.ToastText04;

				// The image template is used only when photos are enabled, the caller is a contact
				// and a photo file name exists.
				if (EnabledUserSettingsVM.Instance.IsPhotoVisible
					&& incomingCall.IsInContacts
					&& !string.IsNullOrWhiteSpace(callerVM.ContactPhoto.Filename))
				{
					template = ToastTemplateType.ToastImageAndText04;
				}

				string heading = Localize.GetString(LocalizationNames.INCOMING_CALL);

                ToastNotification newToast = CreateToast(template, heading, callerVM.Name, callerVM.Details, callerVM.ContactPhoto.Filename);
                newToast.Activated += ActivateIncomingCallWindow;
                ToastNotificationManager.CreateToastNotifier(APP_ID).Show(newToast);
			}
		}

		/// <summary>
		/// Callback function - Will be called if a Missed Call event is fired.
		/// Displays a Windows 8.0 Toast anytime we are in TableTop or Softphone mode.
		/// </summary>
		/// <param name="callListItems">An Enumerable of <see cref="CallListItem"/>'s that have been missed.</param>
		private void OnMissedCall(System.Collections.Generic.IEnumerable<CallListItem> callListItems)
		{
            try
            {
                if (EnabledUserSettingsVM.Instance.InterfaceModeAllowsNotifications)
                {
                    MissedCallHelper(callListItems);
                }
            }
            catch(TypeLoadException)
            {
            }
		}

		private void MissedCallHelper(System.Collections.Generic.IEnumerable<CallListItem> callListItems)
		{
			if (callListItems != null)
			{
				// Group the missed calls by Dialstring and get a count for each.
				var groups = from call in callListItems
							 group call by call.DialString into calls
							 select new { Count = calls.Count(), First = calls.First() };

				foreach (var call in groups)
				{
					// Create an individual toast for each group of Missed Calls.
					CallListItemVM callVM = CallListManager.Instance.CallHistory.GetCallListItem(call.First, CallListType.Missed);

					if (callVM != null)
					{
						var template = ToastTemplateType.ToastText04;
						var image = string.Empty;

						// If the user has configured setting of photo display to enabled.
						// Get the first photo in the callvm's list.
						if (EnabledUserSettingsVM.Instance.IsPhotoVisible
							&& callVM.ContactRepresentative != null
							&& !string.IsNullOrWhiteSpace(callVM.ContactRepresentative.Photo.Filename))
						{
							template = ToastTemplateType.ToastImageAndText04;
							image = callVM.ContactRepresentative.Photo.Filename;
						}

						// Use the regular message text Missed Call. unless there is more than one missed call from the same person.
						string heading = Localize.GetString(LocalizationNames.MISSED_CALL);

						if (call.Count > 1)
						{
							// The heading carries the count, e.g. three calls from one number give
							// "3 " plus the MISSED_CALLS text.
							heading = call.Count.ToString() + " " + Localize.GetString(LocalizationNames.MISSED_CALLS);
						}

                        var newToast = CreateToast(template, heading, callVM.DisplayName, callVM.FormattedDialString, image);
                        newToast.Activated += ShowCallHistory;
                        ToastNotificationManager.CreateToastNotifier(APP_ID).Show(newToast);
					}
				}
			}
		}

		/// <summary>
		/// Activates the incoming call window if it was minimized.
		/// Currently no specifc functionality allows the Incoming Call window to be minimized.
		/// </summary>
		private void ActivateIncomingCallWindow(ToastNotification sender, Object args)
		{
			NavigationPresenter.ActivateIncomingCallWindow();
		}

		/// <summary>
		/// Shows the Call History when a user clicks the Missed Call toasts.
		/// </summary>
		private void ShowCallHistory(ToastNotification sender, Object args)
		{
			MainWindowPresenter.MainWindowVM.ShowCallHistory();
            System.Windows.Application.Current.Activate();
		}

        /// <summary>
        /// Both templates have three text lines, which are filled as heading, name and details.
        /// </summary>
        private ToastNotification CreateToast(ToastTemplateType template, string heading, string callerName, string callerDetails, string imageFilePath)
        {
            XmlDocument XmlData = ToastNotificationManager.GetTemplateContent(template);

            XmlNodeList Text = XmlData.GetElementsByTagName("text");
            Text[0].AppendChild(XmlData.CreateTextNode(heading));
            Text[1].AppendChild(XmlData.CreateTextNode(callerName));
            Text[2].AppendChild(XmlData.CreateTextNode(callerDetails));

            if (template == ToastTemplateType.ToastImageAndText04)
            {
                // The image src must be an absolute file URI, so a relative photo path is made
                // absolute first.
                string imageSource = @"file:///" + Path.GetFullPath(imageFilePath);
                XmlNodeList ImageData = XmlData.GetElementsByTagName("image");
                ImageData[0].Attributes.GetNamedItem("src").NodeValue = imageSource;
            }

            return new ToastNotification(XmlData);
        }
	}
}
