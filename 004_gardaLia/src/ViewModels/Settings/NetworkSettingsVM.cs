using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Common;
using gardaLia.Engine;
using gardaLia.Logic;

namespace gardaLia.ViewModels.Settings
{
	/// <summary>
	/// The Network page: the maximum send and receive speeds, the auto-speed mode, this machine's
	/// addresses and ID, and a STUN reachability test.
	/// </summary>
	public class NetworkSettingsVM : SettingsCategory
	{
		/// <summary>
		/// Speed choices in bits per second; Core's default maximum is the last one.
		/// </summary>
		public static readonly int[] SpeedChoices = { 256000, 384000, 512000, 768000, 1024000, 1536000, 2048000, 3072000, 4096000 };

		private string _stunResult;

		public NetworkSettingsVM()
		{
			SendSpeed = new IntSelectionVM(CoreServicesModel.MaxSendSpeed, Choices(CoreServicesModel.MaxSendSpeed), "Max send speed", "", "{0:N0} bps");
			ReceiveSpeed = new IntSelectionVM(CoreServicesModel.MaxReceiveSpeed, Choices(CoreServicesModel.MaxReceiveSpeed), "Max receive speed", "", "{0:N0} bps");
			AutoSpeedMode = new EnumVM(PropertyManager.AutoSpeedSetting.Value, "Auto speed", "", "");
			StunTestCommand = new BasicCommand(RunStunTest);

			CoreServicesModel.MaxSendSpeedUpdate += OnMaxSendSpeedUpdate;
			CoreServicesModel.MaxReceiveSpeedUpdate += OnMaxReceiveSpeedUpdate;
		}

		public IntSelectionVM SendSpeed { get; private set; }
		public IntSelectionVM ReceiveSpeed { get; private set; }
		public EnumVM AutoSpeedMode { get; private set; }

		public string PublicIPAddress => CoreServicesModel.PublicIPAddress;
		public string LocalIPAddress => CoreServicesModel.LocalIPAddress;
		public string MachineID => SystemInfo.GetMachineID();

		public ICommand StunTestCommand { get; private set; }

		public string StunResult
		{
			get => _stunResult;
			set { _stunResult = value; OnPropertyChanged(); }
		}

		private static List<int> Choices(int current)
		{
			var list = SpeedChoices.ToList();
			if (current > 0 && !list.Contains(current))
			{
				list.Add(current);
				list.Sort();
			}
			return list;
		}

		private void OnMaxSendSpeedUpdate(int value)
		{
			SendSpeed.Values = Choices(value);
			SendSpeed.Value = value;
		}

		private void OnMaxReceiveSpeedUpdate(int value)
		{
			ReceiveSpeed.Values = Choices(value);
			ReceiveSpeed.Value = value;
		}

		/// <summary>
		/// Lists the local addresses from which the TURN/STUN server answers.
		/// </summary>
		private async void RunStunTest()
		{
			string server = PropertyManager.TurnServer.Value;
			if (string.IsNullOrEmpty(server))
			{
				StunResult = "";
				return;
			}
			var found = await Task.Run(() => StunTest.ReturnValidAdapters(server));
			StunResult = string.Join(Environment.NewLine, found.Select(x => x.ip + " (" + x.adapter.Name + ")"));
		}

		/// <summary>
		/// Writes the auto-speed mode and sends new speeds to the conference layer when they
		/// changed. Always returns true.
		/// </summary>
		public bool Save()
		{
			var mode = (AutoSpeed)AutoSpeedMode.Value;
			if (PropertyManager.AutoSpeedSetting.Value != mode)
			{
				PropertyManager.AutoSpeedSetting.Value = mode;
				OnSettingChanged(mode.ToString(), nameof(AutoSpeedMode), "AutoSpeedMode");
			}
			if (CoreServicesModel.SetMaxSpeeds(SendSpeed.Value, ReceiveSpeed.Value))
				OnSettingChanged(SendSpeed.Value + "/" + ReceiveSpeed.Value, "MaxSpeeds", "MaxSpeeds");
			return true;
		}

		public override void Dispose()
		{
			base.Dispose();
			CoreServicesModel.MaxSendSpeedUpdate -= OnMaxSendSpeedUpdate;
			CoreServicesModel.MaxReceiveSpeedUpdate -= OnMaxReceiveSpeedUpdate;
		}
	}
}
