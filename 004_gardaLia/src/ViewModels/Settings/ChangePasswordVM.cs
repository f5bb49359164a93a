using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Settings
{
	/// <summary>
	/// Changes the user's PIN. The new PIN is checked here, the old one by Core: through a login
	/// check for a single account, or through the group credentials for a myPhone group, whose
	/// PIN is changed for the whole group.
	/// </summary>
	public class ChangePasswordVM : ViewModelBase
	{
		public const int MinLength = 4, MaxLength = 15;

		private readonly Window _window;
		private bool _checking;

		public ChangePasswordVM(Window window)
		{
			_window = window;
			SaveCommand = new BasicCommand(Save, () => !_checking);
			CancelCommand = new BasicCommand(() => _window?.Close());
			CoreServicesModel.AnnounceUserLoginCheckSuccessful += OnOldPasswordAccepted;
			CoreServicesModel.AnnounceUserLoginCheckFailed += OnOldPasswordRefused;
			CoreServicesModel.AnnounceMyPhoneGroupCredentialsValidated += OnOldPasswordAccepted;
			CoreServicesModel.AnnounceMyPhoneGroupCredentialsValidateError += OnGroupPasswordRefused;
		}

		public string OldPassword { get; set; }
		public string NewPassword { get; set; }
		public string ConfirmPassword { get; set; }

		public ICommand SaveCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }

		private static bool InGroup => CoreServicesModel.IsUserAccountInMyPhoneGroup();

		/// <summary>
		/// Names the first fault in the three entries, or null when the change can be asked for.
		/// </summary>
		public static LocalizationNames? Check(string oldPassword, string newPassword, string confirmPassword, string phoneNumber)
		{
			if (string.IsNullOrEmpty(oldPassword))
				return LocalizationNames.ChangePasswordOldPasswordMissingMessage;
			var error = CheckNewPin(newPassword, confirmPassword, phoneNumber);
			if (error == null && newPassword == oldPassword)
				return LocalizationNames.ChangePasswordNewPasswordMatchMessage;
			return error;
		}

		/// <summary>
		/// The rules for a new PIN (also a new myPhone group's PIN): digits only, 4 to 15 long, not
		/// one repeated digit, not a run up or down, not part of the phone number.
		/// </summary>
		public static LocalizationNames? CheckNewPin(string newPassword, string confirmPassword, string phoneNumber)
		{
			if (string.IsNullOrEmpty(newPassword))
				return LocalizationNames.ChangePasswordNewPasswordMissingMessage;
			if (string.IsNullOrEmpty(confirmPassword))
				return LocalizationNames.ChangePasswordConfirmPasswordMissingMessage;
			if (newPassword != confirmPassword)
				return LocalizationNames.ChangePasswordConfirmError;
			if (!newPassword.All(char.IsDigit))
				return LocalizationNames.ChangePasswordSettingsCharacterError;
			if (newPassword.Length < MinLength || newPassword.Length > MaxLength)
				return LocalizationNames.ChangePasswordSettingsLengthError;
			if (newPassword.Distinct().Count() == 1)
				return LocalizationNames.ChangePasswordSettingsRepeatingError;
			bool up = true, down = true;
			for (int i = 1; i < newPassword.Length; i++)
			{
				up &= newPassword[i] == newPassword[i - 1] + 1;
				down &= newPassword[i] == newPassword[i - 1] - 1;
			}
			if (up || down)
				return LocalizationNames.ChangePasswordSettingsSequentialError;
			string phone = TextUtilities.RemoveNonNumeric(phoneNumber ?? "");
			if (phone.Length > 0 && phone.Contains(newPassword))
				return LocalizationNames.ChangePasswordSettingsPhoneNumberError;
			return null;
		}

		/// <summary>
		/// Checks the entries, then asks Core to confirm the old PIN; the change follows when it is
		/// accepted.
		/// </summary>
		public void Save()
		{
			var user = CoreServicesModel.UserAccountInfo;
			var error = Check(OldPassword, NewPassword, ConfirmPassword, CoreService.PhoneNumber);
			if (error != null)
			{
				if (_window != null)
					NavigationPresenter.ShowError(Localize.GetString(error.Value), Localize.GetString(LocalizationNames.ChangePasswordErrorTitle));
				return;
			}
			_checking = true;
			if (_window != null)
				NavigationPresenter.ShowWait(Localize.GetString(LocalizationNames.ChangePasswordChangingWait), true);
			if (InGroup && user != null)
			{
				NavigationPresenter._validatingOldPasswordForUpdatePassword = true;
				CoreServicesModel.RingGroupCredentialsValidate(user.RingGroupLocalNumber, OldPassword);
			}
			else
			{
				CoreServicesModel.UserLoginCheck(CoreService.PhoneNumber, OldPassword);
			}
		}

		private void OnOldPasswordAccepted()
		{
			if (!_checking)
				return;
			_checking = false;
			if (NavigationPresenter._validatingOldPasswordForUpdatePassword)
			{
				NavigationPresenter._validatingOldPasswordForUpdatePassword = false;
				CoreServicesModel.RingGroupCredentialsUpdate(CoreServicesModel.UserAccountInfo?.RingGroupLocalNumber, NewPassword);
				CoreServicesModel.UpdateMyPhonePin(NewPassword);
			}
			else
			{
				CoreServicesModel.ChangeLocalPin(NewPassword);
			}
			Done(true);
		}

		private void OnOldPasswordRefused()
		{
			if (!_checking)
				return;
			_checking = false;
			Done(false);
		}

		private void OnGroupPasswordRefused(uint errorCode, string errorString)
		{
			if (!NavigationPresenter._validatingOldPasswordForUpdatePassword)
				return;
			NavigationPresenter._validatingOldPasswordForUpdatePassword = false;
			OnOldPasswordRefused();
		}

		/// <summary>
		/// Runs on the UI thread when a window is shown: closes it after a change, or reports the
		/// refused old PIN.
		/// </summary>
		private void Done(bool changed)
		{
			if (_window == null)
				return;
			NavigationPresenter.BeginInvoke(new Action(() =>
			{
				NavigationPresenter.CloseWait();
				if (changed)
					_window.Close();
				else
					NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.ChangePasswordSettingsOldError), Localize.GetString(LocalizationNames.ChangePasswordErrorTitle));
			}));
		}

		public override void Dispose()
		{
			base.Dispose();
			if (_checking)
				NavigationPresenter._validatingOldPasswordForUpdatePassword = false;
			CoreServicesModel.AnnounceUserLoginCheckSuccessful -= OnOldPasswordAccepted;
			CoreServicesModel.AnnounceUserLoginCheckFailed -= OnOldPasswordRefused;
			CoreServicesModel.AnnounceMyPhoneGroupCredentialsValidated -= OnOldPasswordAccepted;
			CoreServicesModel.AnnounceMyPhoneGroupCredentialsValidateError -= OnGroupPasswordRefused;
		}
	}
}
