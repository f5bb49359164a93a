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
	/// PIN is changed for the whole group. Finished reports the outcome.
	/// </summary>
	public class ChangePinVM : ViewModelBase
	{
		public const int MinLength = 4, MaxLength = 15;

		private bool _checking, _inGroup;

		public ChangePinVM()
		{
			CoreService.UserLoginCheckSuccessful += OnOldPasswordAccepted;
			CoreService.UserLoginCheckFailed += OnOldPasswordRefused;
			CoreService.RingGroupCredentialsValidated += OnOldPasswordAccepted;
			CoreService.RingGroupCredentialsValidateError += OnGroupPasswordRefused;
		}

		public string OldPassword { get; set; }
		public string NewPassword { get; set; }
		public string ConfirmPassword { get; set; }

		/// <summary>
		/// True when the PIN was changed, false when Core refused the old PIN.
		/// </summary>
		public event Action<bool> Finished;

		protected bool IsChecking => _checking;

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
		/// Checks the entries and, when they pass, asks Core to confirm the old PIN; the change
		/// follows when it is accepted. Returns the fault in the entries, or null.
		/// </summary>
		public LocalizationNames? RequestChange()
		{
			var user = CoreServicesModel.UserAccountInfo;
			var error = Check(OldPassword, NewPassword, ConfirmPassword, CoreService.PhoneNumber);
			if (error != null)
				return error;
			_checking = true;
			_inGroup = CoreServicesModel.IsUserAccountInMyPhoneGroup() && user != null;
			if (_inGroup)
			{
				SetValidatingGroupPassword(true);
				CoreServicesModel.RingGroupCredentialsValidate(user.RingGroupLocalNumber, OldPassword);
			}
			else
			{
				CoreServicesModel.UserLoginCheck(CoreService.PhoneNumber, OldPassword);
			}
			return null;
		}

		private void OnOldPasswordAccepted()
		{
			if (!_checking)
				return;
			_checking = false;
			if (_inGroup)
			{
				SetValidatingGroupPassword(false);
				CoreServicesModel.RingGroupCredentialsUpdate(CoreServicesModel.UserAccountInfo?.RingGroupLocalNumber, NewPassword);
				CoreServicesModel.UpdateMyPhonePin(NewPassword);
			}
			else
			{
				CoreServicesModel.ChangeLocalPin(NewPassword);
			}
			OnFinished(true);
		}

		private void OnOldPasswordRefused()
		{
			if (!_checking)
				return;
			_checking = false;
			OnFinished(false);
		}

		private void OnGroupPasswordRefused(uint errorCode)
		{
			if (!_inGroup || !_checking)
				return;
			SetValidatingGroupPassword(false);
			OnOldPasswordRefused();
		}

		/// <summary>
		/// Tells NavigationPresenter that group-credential results belong to this check, not to
		/// the myPhone page. Kept apart so only a group check touches the presenter.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void SetValidatingGroupPassword(bool value)
		{
			// NavigationPresenter reads the flag in its own dispatcher post of the same result, so it is cleared after that post.
			if (value)
				NavigationPresenter._validatingOldPasswordForUpdatePassword = true;
			else
				NavigationPresenter.BeginInvoke(new Action(() => NavigationPresenter._validatingOldPasswordForUpdatePassword = false));
		}

		protected virtual void OnFinished(bool changed)
		{
			Finished?.Invoke(changed);
		}

		public override void Dispose()
		{
			base.Dispose();
			if (_checking && _inGroup)
				SetValidatingGroupPassword(false);
			CoreService.UserLoginCheckSuccessful -= OnOldPasswordAccepted;
			CoreService.UserLoginCheckFailed -= OnOldPasswordRefused;
			CoreService.RingGroupCredentialsValidated -= OnOldPasswordAccepted;
			CoreService.RingGroupCredentialsValidateError -= OnGroupPasswordRefused;
		}
	}

	/// <summary>
	/// The change-PIN dialog's view model: entry faults and a refused old PIN are shown, a wait
	/// dialog covers the check, and the window closes once the PIN is changed.
	/// </summary>
	public class ChangePasswordVM : ChangePinVM
	{
		private readonly Window _window;

		public ChangePasswordVM(Window window)
		{
			_window = window;
			SaveCommand = new BasicCommand(Save, () => !IsChecking);
			CancelCommand = new BasicCommand(() => _window.Close());
		}

		public ICommand SaveCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }

		private void Save()
		{
			var error = RequestChange();
			if (error != null)
				NavigationPresenter.ShowError(Localize.GetString(error.Value), Localize.GetString(LocalizationNames.ChangePasswordErrorTitle));
			else
				NavigationPresenter.ShowWait(Localize.GetString(LocalizationNames.ChangePasswordChangingWait), true);
		}

		protected override void OnFinished(bool changed)
		{
			base.OnFinished(changed);
			NavigationPresenter.BeginInvoke(new Action(() =>
			{
				NavigationPresenter.CloseWait();
				if (changed)
					_window.Close();
				else
					NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.ChangePasswordSettingsOldError), Localize.GetString(LocalizationNames.ChangePasswordErrorTitle));
			}));
		}
	}
}
