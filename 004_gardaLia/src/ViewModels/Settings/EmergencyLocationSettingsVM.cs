/*
 * Edits the emergency street address and sends it to Core. Populate loads the fields from
 * CoreServicesModel.EmergencyAddress, and each field setter marks the page changed and reports the
 * edit. Save runs SaveCommand and returns ValidateAll; ErrorName holds every per-field rule, and
 * both IsPropertyValid and GetErrorMessage read it. When the address passes, OnValidationSucceeded
 * either accepts a pending update or provisions the trimmed address, depending on whether it
 * differs from Core's copy and on the provision status.
 */
using System.Text.RegularExpressions;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Settings
{
	/// <summary>
	/// The emergency (911) address, on the Location page and in the address dialogs. A valid
	/// address is provisioned to Core; an unchanged address awaiting verification is accepted.
	/// </summary>
	public class EmergencyLocationSettingsVM : SettingsCategory
	{
		private const string ADDRESS = "Address", CITY = "City", STATE = "State", ZIP = "Zip";
		/// <summary>
		/// Matches "PO Box", "P.O. Box", "p.o.box" and "Post Office Box" as whole words, in any
		/// letter case.
		/// </summary>
		private static readonly Regex POBoxRegex = new Regex(@"\bP\.?\s*O\.?\s*Box\b|\bPost\s+Office\s+Box\b", RegexOptions.IgnoreCase);

		private string _address, _address2, _city, _state, _zip, _addressStatus;
		private bool _useWindowLayout, _changed;
		private ViewModelCollection<StateVM> _states;

		/// <summary>
		/// The four names are the properties the base class validates. Address2 is not among them
		/// and is checked only for a PO box, under Address.
		/// </summary>
		public EmergencyLocationSettingsVM() : base(new[] { ADDRESS, CITY, STATE, ZIP })
		{
			Populate();
		}

		public string Address { get => _address; set => SetField(ref _address, value); }
		public string Address2 { get => _address2; set => SetField(ref _address2, value); }
		public string City { get => _city; set => SetField(ref _city, value); }
		public string State { get => _state; set => SetField(ref _state, value); }
		public string Zip { get => _zip; set => SetField(ref _zip, value); }

		public ViewModelCollection<StateVM> States => _states ??= StateVM.GetAll();

		public string AddressStatus
		{
			get => _addressStatus ??= TextUtilities.EmergencyAddressProvisionStatusText(CoreServicesModel.EmergencyAddressProvisionStatus);
			set { _addressStatus = value; OnPropertyChanged(); }
		}

		/// <summary>
		/// True inside the address dialogs, where the address must always be given.
		/// </summary>
		public bool UseWindowLayout
		{
			get => _useWindowLayout;
			set { _useWindowLayout = value; OnPropertyChanged(); }
		}

		/// <summary>
		/// CallerMemberName supplies the property name, so the Address setter reports "Address"
		/// with the key "EmergencyAddress".
		/// </summary>
		private void SetField(ref string field, string value, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
		{
			if (field != value)
			{
				field = value;
				_changed = true;
				OnSettingChanged(value, name, "Emergency" + name, true);
			}
		}

		/// <summary>
		/// Reloads the address last received from Core, dropping unsaved edits.
		/// </summary>
		public void Populate()
		{
			EmergencyAddress address = CoreServicesModel.EmergencyAddress ?? new EmergencyAddress();
			_address = address.Address;
			_address2 = address.Address2;
			_city = address.City;
			_state = address.State;
			_zip = address.Zip;
			_changed = false;
			// Cleared so that the next read of AddressStatus recomputes it from Core's current
			// provision status.
			_addressStatus = null;
			OnPropertyChanged(string.Empty);
		}

		/// <summary>
		/// On the settings page an untouched address is left alone; elsewhere it is validated and
		/// sent. False when the address is refused.
		/// </summary>
		public bool Save()
		{
			// On the settings page with no edits, nothing is validated or sent.
			if (!_changed && !UseWindowLayout)
				return true;
			SaveCommand.Execute(null);
			return ValidateAll();
		}

		protected override void OnValidationSucceeded()
		{
			var current = CoreServicesModel.EmergencyAddress ?? new EmergencyAddress();
			// The fields are compared untrimmed, so one that differs only by spaces counts as
			// different and is provisioned.
			bool same = current.Address == Address && current.Address2 == Address2 && current.City == City && current.State == State && current.Zip == Zip;
			// An unchanged address awaiting validation is accepted. An unchanged address under any
			// status other than NotSubmitted sends nothing, though _changed is still reset.
			if (same && CoreServicesModel.EmergencyAddressProvisionStatus == EmergencyAddressProvisionStatus.ChangedAddressNotValidated)
			{
				CoreServicesModel.AcceptEmergencyAddressUpdate(true);
			}
			else if (!same || CoreServicesModel.EmergencyAddressProvisionStatus == EmergencyAddressProvisionStatus.NotSubmitted)
			{
				// Every field except State is trimmed, and a null Address2 is sent as an empty
				// string.
				CoreServicesModel.ProvisionEmergencyAddress(new EmergencyAddress
				{
					Address = Address?.Trim(),
					Address2 = Address2?.Trim() ?? "",
					City = City?.Trim(),
					State = State,
					Zip = Zip?.Trim()
				});
			}
			_changed = false;
		}

		/// <summary>
		/// Names the fault in one field, or null when the field is acceptable.
		/// </summary>
		public LocalizationNames? ErrorName(string propertyName)
		{
			switch (propertyName)
			{
				case ADDRESS:
					if (string.IsNullOrWhiteSpace(Address))
						return LocalizationNames.EmergencyLocationErrorAddress;
					if (POBoxRegex.IsMatch(Address) || (Address2 != null && POBoxRegex.IsMatch(Address2)))
						return LocalizationNames.EmergencyLocationErrorPOBox;
					break;
				case CITY:
					if (string.IsNullOrWhiteSpace(City))
						return LocalizationNames.EmergencyLocationErrorCity;
					break;
				case STATE:
					// State must be two characters after trimming, such as "CA"; "Calif" fails.
					if (string.IsNullOrWhiteSpace(State) || State.Trim().Length != 2)
						return LocalizationNames.EmergencyLocationErrorState;
					break;
				case ZIP:
					if (string.IsNullOrWhiteSpace(Zip) || !Validator.ValidateZip(Zip.Trim()))
						return LocalizationNames.EmergencyLocationErrorZip;
					break;
			}
			// Any other property name, including Address2, is accepted.
			return null;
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
			return Localize.GetString(LocalizationNames.EmergencyLocationErrorCaption);
		}

		public override string ToString()
		{
			return Localize.GetString(LocalizationNames.EmergencyLocationToString);
		}
	}
}
