using System;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.CallWindow
{
	/// <summary>
	/// Places a second call from the call window. The current call must be holdable: it is held
	/// while the new call is dialed, and the two can then be switched or joined.
	/// </summary>
	public class AddCallWindowVM : ViewModelBase
	{
		private readonly Call _activeCall;
		private string _dialString = string.Empty;

		public AddCallWindowVM(Call activeCall)
		{
			_activeCall = activeCall;
			StatusText = Localize.GetString(LocalizationNames.AddCallWindowStatus);
			CallCommand = new RelayCommand(x => PlaceCall(), x => CanPlaceCall);
			CancelCommand = new RelayCommand(x => CloseRequested?.Invoke());
		}

		public event Action CloseRequested;

		public ICommand CallCommand { get; private set; }

		public ICommand CancelCommand { get; private set; }

		public string StatusText { get; private set; }

		public string DialString
		{
			get { return _dialString; }
			set
			{
				if (_dialString != value)
				{
					_dialString = value ?? string.Empty;
					OnPropertyChanged(nameof(DialString));
				}
			}
		}

		public bool CanPlaceCall
		{
			get { return !string.IsNullOrWhiteSpace(DialString) && _activeCall != null && _activeCall.IsHoldable; }
		}

		private void PlaceCall()
		{
			TelemetryManager.Instance.InCallUsage("Add call", "dialed");
			CallServicesModel.StartCall(DialString, DialSource.DialPad, string.Empty);
			CloseRequested?.Invoke();
		}
	}
}
