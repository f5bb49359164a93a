using System;
using System.Windows.Input;
using Common;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Settings;

namespace gardaLia.ViewModels
{
	/// <summary>
	/// The ringing window's view model: who calls, the ring count for the flasher, and answer,
	/// answer with video privacy, and decline. It asks to close once the user chose, or when the
	/// ringing call ends on its own (true: the ring was dismissed without a call).
	/// </summary>
	public class IncomingCallWindowVM : CallerIDButtonVM
	{
		private int _ringCount;

		public IncomingCallWindowVM(Call call) : base(call)
		{
			AnswerCommand = new RelayCommand(x => Answer(false));
			AnswerWithPrivacyCommand = new RelayCommand(x => Answer(true), x => IsPrivacyAllowed);
			DeclineCommand = new RelayCommand(x => Decline());

			ConferenceManager.LocalRingCountChanged += OnLocalRingCountChanged;
			Call.CallDisconnected += OnCallDisconnected;
		}

		public event Action<bool> CloseRequested;

		public ICommand AnswerCommand { get; private set; }

		public ICommand AnswerWithPrivacyCommand { get; private set; }

		public ICommand DeclineCommand { get; private set; }

		public bool IsPrivacyAllowed
		{
			get { return EnabledUserSettingsVM.Instance.InterfaceModeAllowsVideoPrivacy; }
		}

		public int RingCount
		{
			get { return _ringCount; }
			private set
			{
				if (_ringCount != value)
				{
					_ringCount = value;
					OnPropertyChanged(nameof(RingCount));
				}
			}
		}

		private void Answer(bool withPrivacy)
		{
			TelemetryManager.Instance.InCallUsage("Answer incoming call", withPrivacy ? "With privacy" : "");
			NavigationPresenter.AnswerIncomingCall(Call, withPrivacy);
			CloseRequested?.Invoke(false);
		}

		private void Decline()
		{
			TelemetryManager.Instance.InCallUsage("Decline incoming call", "");
			CallServicesModel.DeclineIncomingCall();
			CloseRequested?.Invoke(true);
		}

		private void OnLocalRingCountChanged(int ringCount)
		{
			RingCount = ringCount;
		}

		private void OnCallDisconnected(Call call)
		{
			if (call == Call)
			{
				CloseRequested?.Invoke(true);
			}
		}

		public override void Dispose()
		{
			ConferenceManager.LocalRingCountChanged -= OnLocalRingCountChanged;
			Call.CallDisconnected -= OnCallDisconnected;
			base.Dispose();
		}
	}
}
