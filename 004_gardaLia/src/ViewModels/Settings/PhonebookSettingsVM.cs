using System.Windows.Input;
using Common;
using gardaLia.Engine;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Settings
{
	/// <summary>
	/// The Phonebook page: importing contacts from another VRS account, and the user's own
	/// credentials for the corporate (LDAP) directory when the directory asks for them.
	/// </summary>
	public class PhonebookSettingsVM : SettingsCategory
	{
		private const string LDAP_USER_NAME = "LdapUserName";
		private const string LDAP_PASSWORD = "LdapPassword";

		private string _importPhoneNumber, _importPassword, _ldapUserName, _ldapPassword;

		public PhonebookSettingsVM() : base(new[] { LDAP_USER_NAME, LDAP_PASSWORD })
		{
			ImportContactsCommand = new BasicCommand(ImportContacts);
			if (IsLdapCredentialsVisible)
			{
				_ldapUserName = PropertyManager.LDAPUserName.Value;
				_ldapPassword = PropertyManager.LDAPPassword.Value;
			}
		}

		public string ImportPhoneNumber
		{
			get => _importPhoneNumber;
			set { _importPhoneNumber = value; OnPropertyChanged(); }
		}

		public string ImportPassword
		{
			get => _importPassword;
			set { _importPassword = value; OnPropertyChanged(); }
		}

		public ICommand ImportContactsCommand { get; private set; }

		/// <summary>
		/// Directory credentials are asked for only when the directory is on, requires
		/// authentication and does not sign in with the Windows identity.
		/// </summary>
		public bool IsLdapCredentialsVisible =>
			PropertyManager.LDAPEnabled.Value && PropertyManager.LDAPServerRequiresAuthentication.Value && !PropertyManager.LDAPUseWindowsIdentity.Value;

		public string LdapUserName
		{
			get => _ldapUserName;
			set
			{
				if (_ldapUserName != value)
				{
					_ldapUserName = value;
					OnSettingChanged(value, LDAP_USER_NAME, LDAP_USER_NAME);
				}
			}
		}

		public string LdapPassword
		{
			get => _ldapPassword;
			set
			{
				if (_ldapPassword != value)
				{
					_ldapPassword = value;
					OnSettingChanged(value, LDAP_PASSWORD, LDAP_PASSWORD, true);
				}
			}
		}

		/// <summary>
		/// Names the fault in the import request, or null when it can be sent.
		/// </summary>
		public LocalizationNames? ImportError()
		{
			if (string.IsNullOrWhiteSpace(ImportPhoneNumber) || !Validator.ValidatePhone(TextUtilities.CleanDialString(ImportPhoneNumber)))
				return LocalizationNames.ImportContactsPhoneNumberError;
			if (string.IsNullOrEmpty(ImportPassword))
				return LocalizationNames.ImportContactsPasswordError;
			return null;
		}

		private void ImportContacts()
		{
			var error = ImportError();
			if (error != null)
			{
				NavigationPresenter.ShowError(Localize.GetString(error.Value), Localize.GetString(LocalizationNames.ImportContactsCaptionError));
				return;
			}
			gardaLia.Managers.TelemetryManager.Instance.SettingItemClicked("Import Contacts");
			NavigationPresenter.ImportContacts(ImportPhoneNumber, ImportPassword);
			ImportPassword = "";
		}

		/// <summary>
		/// Saves the directory credentials; false when they are required but incomplete.
		/// </summary>
		public bool Save()
		{
			SaveCommand.Execute(null);
			return ValidateAll();
		}

		protected override void OnValidationSucceeded()
		{
			if (!IsLdapCredentialsVisible)
				return;
			PropertyManager.LDAPUserName.Value = LdapUserName ?? "";
			PropertyManager.LDAPPassword.Value = LdapPassword ?? "";
		}

		protected override bool IsPropertyValid(string propertyName)
		{
			return ErrorName(propertyName) == null;
		}

		protected override string GetErrorMessage(string propertyName)
		{
			var name = ErrorName(propertyName);
			return name == null ? null : Localize.GetString(name.Value);
		}

		protected override string GetErrorCaption()
		{
			return Localize.GetString(LocalizationNames.LDAPSettingsCredentialsError);
		}

		public LocalizationNames? ErrorName(string propertyName)
		{
			if (!IsLdapCredentialsVisible)
				return null;
			if (propertyName == LDAP_USER_NAME && string.IsNullOrWhiteSpace(LdapUserName))
				return LocalizationNames.LDAPSettingsNameMissing;
			if (propertyName == LDAP_PASSWORD && string.IsNullOrEmpty(LdapPassword))
				return LocalizationNames.LDAPSettingsPasswordMissing;
			return null;
		}

		public override string ToString()
		{
			return Localize.GetString(LocalizationNames.ImportContactsToString);
		}
	}
}
