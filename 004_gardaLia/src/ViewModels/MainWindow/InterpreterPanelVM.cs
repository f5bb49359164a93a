using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Logic;
using gardaLia.Managers;
using gardaLia.Models;
using gardaLia.Properties;
using gardaLia.ViewModels.CallWindow;
using gardaLia.ViewModels.Device;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.Settings;
using gardaLia.Views;
using gardaLia.Views.ExtensionMethods;
using gardaLia.Views.Localization;
using gardaLia.Views.Windows;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// ViewModel for the InterpreterPanel
    /// </summary>
    public class InterpreterPanelVM : PanelVM
	{
		// Backing variables
		private string _headerText;
		private string _dialString;
		private string _phoneNumber;
		private string _vrsAnnounceText;
		private VideoCallWindowVM.ViewModes _callViewMode;
		private ViewModeVM _selectedViewMode;
		private bool _showCallOptions;

		/// <summary>
		/// Localized once per instance and reused whenever the alternate name is blank.
		/// </summary>
		private string InterpreterNotLoggedInText = Localize.GetString(LocalizationNames.InterpreterIdNotAvailable);

		/// <summary>
		/// A View Model for the DeviceSettings
		/// </summary>
		public DeviceSettingsVM DeviceSettings { get; } = new DeviceSettingsVM();

		/// <summary>
		/// Initializes a new instance of the <see cref="InterpreterPanelVM" /> class.
		/// </summary>
		/// <param name="defaultDetailsPanel">The default details panel displayed when no item is selected.</param>
		public InterpreterPanelVM(DetailsPanelVM defaultDetailsPanel)
			: base(defaultDetailsPanel)
		{
			DisplayText = Localize.GetString(LocalizationNames.InterpreterTitle);

			// Default the Header text to Not Logged In
			HeaderText = InterpreterNotLoggedInText;

			// Initialize the call window view mode to the saved preference
			_callViewMode = (VideoCallWindowVM.ViewModes)PropertyManager.GetPropertyInt("VideoCallWindowNormalPerspective", 0);

			// Create commands
			CallCommand = new BasicCommand(PlaceCall, null);
			CameraPropertiesCommand = new BasicCommand(ShowCameraProperties, CanShowCameraProperties);

			// Wire up event handlers
			ConferenceManager.LocalAlternateNameChanged += OnLocalAltNameChanged;
			// Every subscription here must be removed in Dispose, because these sources outlive
			// this panel.
			CoreService.UserAccountInfoReceived += OnUserAccountInfoReceived;
			DeviceSettings.PropertyChanged += OnDeviceSettingPropertyChanged;
			ConferenceManager.VrsAnnnounceShow += OnVrsAnnounceShow;
			ConferenceManager.VrsAnnounceClear += OnVrsAnnounceClear;
			ConferenceManager.VrclConnectionStateChanged += UpdateShowCallOptions;

			// Invoke the Event Handlers right away to apply the current States
			OnUserAccountInfoReceived(CoreService.AccountInfo);
			UpdateShowCallOptions(ConferenceManager.VRCLIsConnected);

			// Create the collection of video modes
			CallVideoModes = new ViewModelCollection<ViewModeVM>
			{
				new ViewModeVM(LocalizationNames.InterpreterCallStandardView, VideoCallWindowVM.ViewModes.Standard),
				new ViewModeVM(LocalizationNames.InterpreterCallSideBySideView, VideoCallWindowVM.ViewModes.SideBySide),
				new ViewModeVM(LocalizationNames.InterpreterCallFullView, VideoCallWindowVM.ViewModes.Full)
			};

			// Select the correct model
			switch (_callViewMode)
			{
				case VideoCallWindowVM.ViewModes.Standard:
					_selectedViewMode = CallVideoModes[0];
					break;
				case VideoCallWindowVM.ViewModes.SideBySide:
					_selectedViewMode = CallVideoModes[1];
					break;
				case VideoCallWindowVM.ViewModes.Full:
					_selectedViewMode = CallVideoModes[2];
					break;
			}
		}

		/// <summary>
		/// The call command to place a video call
		/// </summary>
		public ICommand CallCommand { get; private set; }

		/// <summary>
		/// The command to open the camera properties
		/// </summary>
		public ICommand CameraPropertiesCommand { get; private set; }

		/// <summary>
		/// The Alternate Name of the user
		/// </summary>
		public string HeaderText
		{
			get { return _headerText; }
			private set
			{
				if (_headerText != value)
				{
					_headerText = value;
					OnPropertyChanged(nameof(HeaderText));
				}
			}
		}

		/// <summary>
		/// The number to make a call to
		/// </summary>
		public string DialString
		{
			get { return _dialString; }
			set
			{
				if (_dialString != value)
				{
					_dialString = value;
					OnPropertyChanged(nameof(DialString));
				}
			}
		}

		/// <summary>
		/// The phone number of the user
		/// </summary>
		public string PhoneNumber
		{
			get { return _phoneNumber; }
			private set
			{
				if (_phoneNumber != value)
				{
					_phoneNumber = value;
					OnPropertyChanged(nameof(PhoneNumber));
				}
			}
		}

		/// <summary>
		/// VRS Reason for Video Stop/Start message
		/// </summary>
		public string VrsAnnounceText
		{
			get { return _vrsAnnounceText; }
			set
			{
				if (_vrsAnnounceText != value)
				{
					_vrsAnnounceText = value;
					OnPropertyChanged(nameof(VrsAnnounceText));
				}
			}
		}

		/// <summary>
		/// The currently selected video mode
		/// </summary>
		public ViewModeVM SelectedViewMode
		{
			get { return _selectedViewMode; }
			set
			{
				_selectedViewMode = value;

				// The UI binds to the Selected Item in the control based on the ViewModeVM.
				// This sets our model property based on the ViewModeVM selected.
				CallViewMode = value.Key;

				OnPropertyChanged(nameof(SelectedViewMode));
			}
		}

		/// <summary>
		/// The mode for the LocalVideo Control
		/// </summary>
		public VideoCallWindowVM.ViewModes CallViewMode
		{
			get { return _callViewMode; }
			set
			{
				if (_callViewMode != value)
				{
					_callViewMode = value;

					// Update the Perspective of the VRC
					var vcWindow = NavigationPresenter._videoCallWindow?.DataContext as VideoCallWindowVM;
					vcWindow?.SetNormalPerspective(value);
					vcWindow?.UpdateLayout();

					// Save the selection
					PropertyManager.SetPropertyValue("VideoCallWindowNormalPerspective", (int)value);

					OnPropertyChanged(nameof(CallViewMode));
				}
			}
		}

		/// <summary>
		/// If we should show the call options or the logged out options in the interpreter panel
		/// </summary>
		public bool ShowCallOptions
		{
			get { return _showCallOptions; }
			set
			{
				if (_showCallOptions != value)
				{
					_showCallOptions = value;
					OnPropertyChanged(nameof(ShowCallOptions));
				}
			}
		}

		/// <summary>
		/// A collection of ViewModes for the UI to display
		/// </summary>
		public ViewModelCollection<ViewModeVM> CallVideoModes { get; private set; }

		/// <summary>
		/// Dispose of any items or subscribtions we have made
		/// </summary>
		public override void Dispose()
		{
			// Make sure you dispose the base so any subscriptions get cleaned up
			base.Dispose();

			// Unsubscribe from any event handlers
			ConferenceManager.LocalAlternateNameChanged -= OnLocalAltNameChanged;
			// Mirrors the subscriptions made in the constructor, one for one.
			CoreService.UserAccountInfoReceived -= OnUserAccountInfoReceived;
			DeviceSettings.PropertyChanged -= OnDeviceSettingPropertyChanged;
			ConferenceManager.VrsAnnnounceShow -= OnVrsAnnounceShow;
			ConferenceManager.VrsAnnounceClear -= OnVrsAnnounceClear;
			ConferenceManager.VrclConnectionStateChanged -= UpdateShowCallOptions;
		}

		/// <summary>
		/// Sends the VideoCall request to the server
		/// </summary>
		private void PlaceCall()
		{
			// Dial codes are handled locally and never start a call; DialString is cleared either
			// way.
			if (!DialCodes.ProcessDialCode(this.DialString))
			{
				CallServicesModel.StartCall(TextUtilities.FormatDialStringForCore(this.DialString), DialSource.DialPad, "");
			}
			this.DialString = String.Empty;
		}

		/// <summary>
		/// Event handler for when the Core changes our Alternate Name
		/// </summary>
		/// <param name="altName">The new alternate name</param>
		private void OnLocalAltNameChanged(string altName)
		{
			 HeaderText = altName;

			// If the Alternate Name is set to nothing (IE - the IL Id is null)
			if (string.IsNullOrWhiteSpace(HeaderText))
			{
				// Set the text for when the user isn't logged in correctly
				HeaderText = InterpreterNotLoggedInText;
				// The text didn't get cleared
				this.VrsAnnounceText = "";
			}
		}

		/// <summary>
		/// Update the PhoneNumber whenever the User logs in/out of the App
		/// </summary>
		/// <param name="userAccountInfo">The user's account information</param>
		private void OnUserAccountInfoReceived(UserAccountInfo userAccountInfo)
		{
			// The argument is not used; the number always comes from the current app user.
			this.PhoneNumber = App.Current.AppVM.User.CallerID;
		}

		/// <summary>
		/// Save the newly updated device setting
		/// </summary>
		/// <param name="sender">Sender of property change event</param>
		/// <param name="e">Property Change Event Args</param>
		private void OnDeviceSettingPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Save after the user has changed the individual device
			if(e.PropertyName == nameof(DeviceSettings.SelectedCamera))
				DeviceSettings.Save();
		}

		/// <summary>
		/// Open the VRC Camera Properties window
		/// </summary>
		public void ShowCameraProperties()
		{
			TelemetryManager.Instance.SettingItemClicked("Interpreter Camera Properties", "", false);
            // Requires a selected camera with a device; CanShowCameraProperties guards the
            // command.
            CameraPropertyWindowVM cameraVM = new CameraPropertyWindowVM(DeviceSettings.SelectedCamera.Device);
			CameraPropertyWindow camProps = new CameraPropertyWindow();
			camProps.SetOwner(NavigationPresenter.GetApplicationMainWindow());
            camProps.DataContext = cameraVM;
            cameraVM.SaveRequested += camProps.Save;
			var result = camProps.ShowDialog();
			// Any result other than true, including a dialog closed without a result, restores the
			// camera's previous properties.
			if (!result.GetValueOrDefault())
			{
				cameraVM.Restore();
			}
		}

		/// <summary>
		/// Determine if the Camera Properties window can be opened
		/// </summary>
		/// <returns>True if we can show camera properties; otherwise False</returns>
		public bool CanShowCameraProperties()
		{
			return DeviceSettings.SelectedCamera != null
				&& DeviceSettings.SelectedCamera.Device != null;
		}

		/// <summary>
		/// Show the VRS Announce Text
		/// </summary>
		/// <param name="text">Text of the announce show event</param>
		private void OnVrsAnnounceShow(string text)
		{
			// Reformat
			VrsAnnounceText = Localize.GetString(LocalizationNames.CallReasonForVideoStopStart) + " " + text;
		}

		/// <summary>
		/// Clear the text so no text is displayed
		/// </summary>
		private void OnVrsAnnounceClear()
		{
			this.VrsAnnounceText = "";
		}

		/// <summary>
		/// Update if we should show the Call Options on the Interpreter Panel
		/// </summary>
		/// <param name="isVrclConnected">If the VRCL is connected</param>
		private void UpdateShowCallOptions(bool isVrclConnected)
		{
			// Call options are hidden only when the interface is in Ohana mode and the VRCL is
			// connected; any other combination shows them.
			this.ShowCallOptions = (PropertyManager.UserInterfaceMode.Value != InterfaceMode.Ohana || !isVrclConnected);
		}
	}
}
