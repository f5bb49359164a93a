/*
 * Edits the Internet search zip code and owns an EmergencyLocationSettingsVM for the emergency
 * address. The zip is copied from PropertyManager at construction, checked through the base
 * class's validation overrides, and written back only in OnValidationSucceeded. Save stops before
 * touching the zip if the emergency address is refused.
 */
using gardaLia.Engine;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Settings
{
	/// <summary>
	/// The Location page: the emergency address and the zip code the internet search uses.
	/// </summary>
	public class LocationSettingsVM : SettingsCategory
	{
		/// <summary>
		/// One key ties together the base class's validated names, OnSettingChanged reports and
		/// IsPropertyValid.
		/// </summary>
		private const string ZIP = "InternetSearchZipCode";
		private string _zip;

		public LocationSettingsVM() : base(new[] { ZIP })
		{
			EmergencySettings = new EmergencyLocationSettingsVM();
			_zip = PropertyManager.InternetSearchZipCode.Value;
		}

		public EmergencyLocationSettingsVM EmergencySettings { get; private set; }

		public bool IsInternetSearchAllowed => PropertyManager.IsInternetSearchAllowed.Value;

		public string InternetSearchZipCode
		{
			get => _zip;
			set
			{
				if (_zip != value)
				{
					_zip = value;
					OnSettingChanged(value, ZIP, ZIP);
				}
			}
		}

		/// <summary>
		/// False when the emergency address or the zip code is refused.
		/// </summary>
		public bool Save()
		{
			if (!EmergencySettings.Save())
				return false;
			// The command runs before ValidateAll, and Save's result is the validation outcome.
			SaveCommand.Execute(null);
			return ValidateAll();
		}

		protected override void OnValidationSucceeded()
		{
			if (PropertyManager.InternetSearchZipCode.Value != InternetSearchZipCode)
				PropertyManager.InternetSearchZipCode.Value = InternetSearchZipCode;
		}

		protected override bool IsPropertyValid(string propertyName)
		{
			// Valid when checking another property, when search is not allowed, when the zip is
			// empty, or when ValidateZip accepts it. While search is disallowed, any text passes.
			return propertyName != ZIP || !IsInternetSearchAllowed || string.IsNullOrEmpty(InternetSearchZipCode) || Validator.ValidateZip(InternetSearchZipCode);
		}

		protected override string GetErrorMessage(string propertyName)
		{
			return IsPropertyValid(propertyName) ? null : Localize.GetString(LocalizationNames.InternetSearchZipCodeError);
		}

		protected override string GetErrorCaption()
		{
			return Localize.GetString(LocalizationNames.SettingsWindowLocationErrorTitle);
		}

		public override void Dispose()
		{
			base.Dispose();
			// The base class is disposed first, then the emergency settings.
			EmergencySettings.Dispose();
		}
	}
}
