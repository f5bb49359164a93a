/*
 * Wraps one contact phone number for binding: the formatted dial string, type, favorite flag and
 * public ID, plus commands to call and to add or remove the favorite. The constructor subscribes
 * to the blocked-callers list and to the engine's favorite add and remove events, so IsBlocked and
 * IsFavorite follow those shared lists. Dispose detaches these handlers. The favorite commands ask
 * the engine to change the favorite by PublicID and leave IsFavorite to the event handlers, which
 * match on that ID.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Enumerations;

namespace gardaLia.ViewModels.Phonebook.Items
{
    public class ContactPhoneNumberVM : ViewModelBase
    {
        private string _dialString;
        private PhoneNumberType? _phoneNumberType;
        private bool _isBlocked;
        private bool _isFavorite;
        private string _publicID = string.Empty;
        private bool _hideFavoriteIcon;

        /// <summary>
        /// Chains to the dial-source constructor first, so the commands and subscriptions exist
        /// before DialString is set. Setting DialString here already runs UpdateIsBlocked.
        /// </summary>
        public ContactPhoneNumberVM(ContactPhoneNumber phoneNumber, DialSource dialSource)
            : this(dialSource)
        {
            DialString = TextUtilities.FormatDialString(phoneNumber.DialString);
            IsFavorite = phoneNumber.IsFavorite;
            PublicID = phoneNumber.PublicId;
            PhoneNumberType = phoneNumber.Type;
        }

        private void UpdateIsBlocked()
        {
            // Grouping by DialString and taking the keys yields each blocked dial string once.
            // IsBlocked is true only on an exact string match with this number's formatted
            // DialString.
            var dialStrings = CallListManager.Instance.BlockedCallers.GroupBy(delegate(CallListItemVM blockedItem)
            {
                return blockedItem.DialString;
            }).Select(delegate(System.Linq.IGrouping<string, CallListItemVM> dialString)
            {
                return dialString.Key;
            });

            IsBlocked = dialStrings.Contains(DialString);
        }

        /// <summary>
        /// Used alone, it leaves DialString null, so CanCall is false until a number is assigned.
        /// </summary>
        public ContactPhoneNumberVM(DialSource dialSource)
        {
            DialSource = dialSource;
            CallCommand = new RelayCommand(Call, CanCall);
            FavoriteCommand = new RelayCommand(Favorite);
            UnfavoriteCommand = new RelayCommand(Unfavorite);
            ToggleFavoriteCommand = new RelayCommand(ToggleFavorite);

            // These three handlers keep this object attached to the shared Instance objects until
            // Dispose removes them.
            CallListManager.Instance.BlockedCallers.ItemsUpdated += UpdateIsBlocked;
            VideoPhoneEngine.Instance.Favorites.AddFavoriteEvent += OnFavoriteAdded;
            VideoPhoneEngine.Instance.Favorites.RemoveFavoriteEvent += OnFavoriteRemoved;
        }

        public override void Dispose()
        {
            VideoPhoneEngine.Instance.Favorites.AddFavoriteEvent -= OnFavoriteAdded;
            VideoPhoneEngine.Instance.Favorites.RemoveFavoriteEvent -= OnFavoriteRemoved;

            CallListManager.Instance.BlockedCallers.ItemsUpdated -= UpdateIsBlocked;
        }

        public DialSource DialSource
        {
            get;
            private set;
        }

        public ICommand CallCommand
        {
            get;
            private set;
        }

        public ICommand FavoriteCommand
        {
            get;
            private set;
        }

        public ICommand UnfavoriteCommand
        {
            get;
            private set;
        }

        public ICommand ToggleFavoriteCommand
        {
            get;
            private set;
        }

		public EnabledUserSettingsVM EnabledSettings
		{
			get { return EnabledUserSettingsVM.Instance; }
		}

		public string DialString
		{
			get { return _dialString; }
			set
			{
				// Only a real change re-checks the blocked list and notifies bindings.
				if (_dialString != value)
				{
					_dialString = value;
					UpdateIsBlocked();
					OnPropertyChanged("DialString");
				}
			}
		}

		public PhoneNumberType? PhoneNumberType
		{
			get { return _phoneNumberType; }
			set
			{
				if (_phoneNumberType != value)
				{
					_phoneNumberType = value;
					OnPropertyChanged("PhoneNumberType");
				}
			}
		}

		public bool IsBlocked
		{
			get { return _isBlocked; }
			private set
			{
				if (_isBlocked != value)
				{
					_isBlocked = value;
					OnPropertyChanged("IsBlocked");
				}
			}
		}

		public bool IsFavorite
		{
			get { return _isFavorite; }
			set
			{
				if (_isFavorite != value)
				{
					_isFavorite = value;
					OnPropertyChanged("IsFavorite");
				}
			}
		}

		public string PublicID
		{
			get { return _publicID; }
			set
			{
				if (_publicID != value)
				{
					_publicID = value;
					OnPropertyChanged("PublicID");
				}
			}
		}

		public bool HideFavoriteIcon
		{
			get { return _hideFavoriteIcon; }
			set
			{
				if (_hideFavoriteIcon != value)
				{
					_hideFavoriteIcon = value;
					OnPropertyChanged("HideFavoriteIcon");
				}
			}
		}

		/// <summary>
		/// A null type gives no image, Work and Mobile get their own icons, and every other type
		/// falls back to the home icon.
		/// </summary>
		public IconTypes Icon
		{
			get
			{
				if (!PhoneNumberType.HasValue)
				{
					return IconTypes.NullImage;
				}

				switch (PhoneNumberType.Value)
				{
					case gardaLia.Engine.PhoneNumberType.Work:
						return IconTypes.WorkPhone;
					case gardaLia.Engine.PhoneNumberType.Mobile:
						return IconTypes.MobilePhone;
					default:
						return IconTypes.HomePhone;
				}
			}
		}

        /// <summary>
        /// Logs usage by source and then starts the call with the dial string and source. Contact
        /// details also report the number type when it is known, and sources not listed log
        /// nothing.
        /// </summary>
        private void Call(object obj)
        {
            switch (DialSource)
            {
                case DialSource.ContactDetailsPanel:
                    if (PhoneNumberType.HasValue)
                    {
                        TelemetryManager.Instance.ContactsUsage(string.Format("Contact called - {0} contact details", PhoneNumberType));
                    }
                    else
                    {
                        TelemetryManager.Instance.ContactsUsage("Default contact called - contact details");
                    }
                    break;
                case DialSource.BlockedCallers:
                    TelemetryManager.Instance.BlockedUsage("Item called - details");
                    break;
                case DialSource.DirectoryDetails:
                    TelemetryManager.Instance.LdapUsage("Item called - details");
                    break;
            }

            CallServicesModel.StartCall(DialString, DialSource, "");
        }

        private bool CanCall(object obj)
        {
            return !string.IsNullOrWhiteSpace(DialString);
        }

        /// <summary>
        /// Does not set IsFavorite itself; the flag turns on when the engine raises
        /// AddFavoriteEvent with this PublicID. Because the method is protected virtual, derived
        /// items can replace the favorite action.
        /// </summary>
        protected virtual void Favorite(object obj = null)
        {
            TelemetryManager.Instance.ContactsUsage("Contact favorited");

            VideoPhoneEngine.Instance.Favorites.AddFavorite(PublicID, true);
        }

        /// <summary>
        /// Telemetry is logged only for the contact-details and directory sources, but removal by
        /// PublicID happens for every source.
        /// </summary>
        private void Unfavorite(object o = null)
        {
            switch (DialSource)
            {
                case DialSource.ContactDetailsPanel:
                    TelemetryManager.Instance.ContactsUsage("Contact unfavorited");
                    break;
                case DialSource.DirectoryDetails:
                    TelemetryManager.Instance.LdapUsage("Item unfavorited");
                    break;
            }
            VideoPhoneEngine.Instance.Favorites.RemoveFavorite(PublicID);
        }

        /// <summary>
        /// Chooses by the current IsFavorite flag, so the result depends on the favorite events
        /// having kept that flag current.
        /// </summary>
        private void ToggleFavorite(object o = null)
        {
            if (IsFavorite)
            {
                Unfavorite();
            }
            else
            {
                Favorite();
            }
        }

        private void OnFavoriteRemoved(string publicID)
        {
            // Events for other numbers are ignored. A match on a flag that is already false is a
            // no-op in the setter.
            if (publicID == PublicID)
            {
                IsFavorite = false;
            }
        }

        private void OnFavoriteAdded(Favorite favorite)
        {
            if (favorite.PhoneNumberPublicID == PublicID)
            {
                IsFavorite = true;
            }
        }
    }
}
