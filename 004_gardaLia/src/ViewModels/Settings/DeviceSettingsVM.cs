/*
 * Builds the Devices settings page: lists of cameras, microphones and speakers, plus the
 * widescreen-capture flag. Each item pairs a shown name with the ID stored in
 * LocalDevicePreferences. Refresh fills the lists from the device managers and selects the stored
 * choices, the selection setters report each change through OnSettingChanged, and Save writes the
 * choices back and re-applies the capture and audio devices. The camera properties dialog works on
 * the selected camera's device, and Restore is called when that dialog is cancelled.
 */
using System.Windows;
using System.Linq;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Devices;
using gardaLia.Engine;
using gardaLia.ViewModels.Device;
using Common.Managers;
using gardaLia.Views.ExtensionMethods;

namespace gardaLia.ViewModels.Settings
{
	/// <summary>
	/// One selectable device: its shown name, its stored ID and the device itself.
	/// </summary>
	public class DeviceItemVM<T> : ViewModelBase
	{
		public DeviceItemVM(string name, string id, T device)
		{
			Name = name;
			Id = id;
			Device = device;
		}

		public string Name { get; private set; }
		public string Id { get; private set; }
		public T Device { get; private set; }

		public override string ToString() => Name;
	}

	/// <summary>
	/// The Devices page: camera, widescreen capture, camera properties, microphone and speakers.
	/// The choice is kept in LocalDevicePreferences and applied on Save.
	/// </summary>
	public class DeviceSettingsVM : SettingsCategory
	{
		private DeviceItemVM<Camera> _selectedCamera;
		private DeviceItemVM<Microphone> _selectedMicrophone;
		private DeviceItemVM<Speaker> _selectedSpeaker;
		private bool _captureWidescreen;

		public DeviceSettingsVM()
		{
			// Enabled only when the selected camera carries a device; the SelectedCamera setter
			// re-queries this condition.
			CameraPropertiesCommand = new BasicCommand(ShowCameraProperties, () => SelectedCamera?.Device != null);
			Refresh();
		}

		public ViewModelCollection<DeviceItemVM<Camera>> Cameras { get; } = new ViewModelCollection<DeviceItemVM<Camera>>();
		public ViewModelCollection<DeviceItemVM<Microphone>> Microphones { get; } = new ViewModelCollection<DeviceItemVM<Microphone>>();
		public ViewModelCollection<DeviceItemVM<Speaker>> Speakers { get; } = new ViewModelCollection<DeviceItemVM<Speaker>>();

		public ICommand CameraPropertiesCommand { get; private set; }

		public DeviceItemVM<Camera> SelectedCamera
		{
			get => _selectedCamera;
			set
			{
				if (_selectedCamera != value)
				{
					_selectedCamera = value;
					// Passes the shown name, the property name and the preference key to the base
					// class's change reporting.
					OnSettingChanged(value?.Name, nameof(SelectedCamera), "VideoCaptureDevice");
					((BasicCommand)CameraPropertiesCommand).RaiseCanExecuteChanged();
				}
			}
		}

		public DeviceItemVM<Microphone> SelectedMicrophone
		{
			get => _selectedMicrophone;
			set
			{
				if (_selectedMicrophone != value)
				{
					_selectedMicrophone = value;
					OnSettingChanged(value?.Name, nameof(SelectedMicrophone), "AudioRecordingDevice");
				}
			}
		}

		public DeviceItemVM<Speaker> SelectedSpeaker
		{
			get => _selectedSpeaker;
			set
			{
				if (_selectedSpeaker != value)
				{
					_selectedSpeaker = value;
					OnSettingChanged(value?.Name, nameof(SelectedSpeaker), "AudioPlayoutDevice");
				}
			}
		}

		public bool CaptureWidescreen
		{
			get => _captureWidescreen;
			set
			{
				if (_captureWidescreen != value)
				{
					_captureWidescreen = value;
					OnSettingChanged(value.ToString(), nameof(CaptureWidescreen), "CaptureWidescreen");
				}
			}
		}

		/// <summary>
		/// Lists the devices now present and selects the stored choice, or the first device.
		/// </summary>
		public void Refresh()
		{
			Cameras.Clear();
			foreach (Camera camera in VideoCaptureManager.GetDevices())
				Cameras.Add(new DeviceItemVM<Camera>(camera.Name, camera.DeviceID, camera));

			Microphones.Clear();
			var microphones = new MFMicrophoneManager();
			microphones.Refresh();
			// A null device list is treated as empty; the same holds for speakers below.
			foreach (Microphone microphone in microphones.Microphones ?? new System.Collections.Generic.List<Microphone>())
				Microphones.Add(new DeviceItemVM<Microphone>(microphone.DeviceName, microphone.DeviceID, microphone));

			Speakers.Clear();
			var speakers = new MFSpeakerManager();
			speakers.Refresh();
			foreach (Speaker speaker in speakers.Speakers ?? new System.Collections.Generic.List<Speaker>())
				Speakers.Add(new DeviceItemVM<Speaker>(speaker.DeviceName, speaker.DeviceID, speaker));

			// A stored ID that is no longer present falls back to the first device, and an empty
			// list leaves the selection null. The fields are set directly, so loading reports no
			// setting changes.
			_selectedCamera = Cameras.FirstOrDefault(x => x.Id == LocalDevicePreferences.VideoCaptureDevice) ?? Cameras.FirstOrDefault();
			_selectedMicrophone = Microphones.FirstOrDefault(x => x.Id == LocalDevicePreferences.AudioRecordingDevice) ?? Microphones.FirstOrDefault();
			_selectedSpeaker = Speakers.FirstOrDefault(x => x.Id == LocalDevicePreferences.AudioPlayoutDevice) ?? Speakers.FirstOrDefault();
			_captureWidescreen = PropertyManager.CaptureWidescreen.Value;
			// An empty property name tells bindings that every property may have changed, which
			// covers the four values set above.
			OnPropertyChanged(string.Empty);
		}

		/// <summary>
		/// Stores the chosen devices and switches capture and audio to them. Always returns true.
		/// </summary>
		public bool Save()
		{
			bool cameraChanged = false;
			// The camera counts as changed only when its ID differs from the stored one, and its
			// name is stored along with it.
			if (SelectedCamera != null && SelectedCamera.Id != LocalDevicePreferences.VideoCaptureDevice)
			{
				LocalDevicePreferences.VideoCaptureDevice = SelectedCamera.Id;
				LocalDevicePreferences.VideoCaptureDeviceName = SelectedCamera.Name;
				cameraChanged = true;
			}
			if (PropertyManager.CaptureWidescreen.Value != CaptureWidescreen)
			{
				PropertyManager.CaptureWidescreen.Value = CaptureWidescreen;
				cameraChanged = true;
			}
			// The capture device is re-applied only when capture is already initialized.
			if (cameraChanged && VideoCaptureManager.Instance.CurrentState == VideoCaptureManager.InitializationState.Initialized)
				VideoCaptureManager.Instance.SetupPreferedVideoCaptureDevice();

			// Audio IDs are written whenever a device is selected. SelectDevice runs on every save
			// with the stored IDs, even when nothing changed.
			if (SelectedMicrophone != null)
				LocalDevicePreferences.AudioRecordingDevice = SelectedMicrophone.Id;
			if (SelectedSpeaker != null)
				LocalDevicePreferences.AudioPlayoutDevice = SelectedSpeaker.Id;
			AudioManager.SelectDevice(LocalDevicePreferences.AudioRecordingDevice, LocalDevicePreferences.AudioPlayoutDevice);
			return true;
		}

		private void ShowCameraProperties()
		{
			gardaLia.Managers.TelemetryManager.Instance.SettingItemClicked("Camera Properties");
			var cameraVM = new CameraPropertyWindowVM(SelectedCamera.Device);
			var window = new CameraPropertyWindow { DataContext = cameraVM };
			// The dialog is owned by the settings window when one is open, and otherwise by the
			// main window.
			window.SetOwner((Window)NavigationPresenter._settingsWindow ?? MainWindowPresenter.MainWindow);
			cameraVM.SaveRequested += window.Save;
			// ShowDialog returning false or null counts as a cancel and calls Restore on the
			// camera view model.
			if (!window.ShowDialog().GetValueOrDefault())
				cameraVM.Restore();
		}
	}
}
