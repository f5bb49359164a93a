using System;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Phonebook;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.CallWindow
{
	/// <summary>
	/// Transfers the call to a number the user types or, in a myPhone group, to one of the user's
	/// other phones. 911 is refused here; the engine reports other failures through the call.
	/// </summary>
	public class CallTransferWindowVM : ViewModelBase
	{
		private readonly Call _call;
		private string _dialString = string.Empty;

		public CallTransferWindowVM(Call call)
		{
			_call = call;

			if (CoreServicesModel.IsUserAccountInMyPhoneGroup())
			{
				MyPhoneCallList = new MyPhoneCallListVM();
				MyPhoneCallList.UnformattedPhoneNumberChanged += OnMyPhoneSelected;
			}

			TransferCommand = new RelayCommand(x => Transfer(), x => CanTransfer);
			CancelCommand = new RelayCommand(x => CloseRequested?.Invoke());
		}

		public event Action CloseRequested;

		public ICommand TransferCommand { get; private set; }

		public ICommand CancelCommand { get; private set; }

		/// <summary>
		/// The user's other phones, when the account is in a myPhone group; else null.
		/// </summary>
		public MyPhoneCallListVM MyPhoneCallList { get; private set; }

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

		public bool CanTransfer
		{
			get { return !string.IsNullOrWhiteSpace(DialString) && _call.CanTransfer; }
		}

		/// <summary>
		/// Returns whether the engine took the transfer.
		/// </summary>
		public bool Transfer()
		{
			string dialString = TextUtilities.CleanDialString(DialString);

			if (dialString == "911")
			{
				NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.NavigationPresenterTransfer911Error));
				return false;
			}

			if (!ConferenceManager.IsDialStringValid(dialString)
				&& !CoreServicesModel.IsMyPhoneEndpointDescription(DialString)
				&& !Validator.ValidateDialStringUri(dialString)
				&& !Validator.ValidateDomainName(dialString))
			{
				NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.NavigationPresenterTransferError));
				return false;
			}

			TelemetryManager.Instance.InCallUsage("Transfer requested", "");
			if (!_call.Transfer(dialString))
			{
				NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.NavigationPresenterTransferError));
				return false;
			}

			CloseRequested?.Invoke();
			return true;
		}

		private void OnMyPhoneSelected()
		{
			DialString = MyPhoneCallList.UnformattedPhoneNumber;
		}

		public override void Dispose()
		{
			if (MyPhoneCallList != null)
			{
				MyPhoneCallList.UnformattedPhoneNumberChanged -= OnMyPhoneSelected;
				MyPhoneCallList.Dispose();
			}

			base.Dispose();
		}
	}
}
