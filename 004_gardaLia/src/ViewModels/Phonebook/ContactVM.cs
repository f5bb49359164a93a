/*
 * Abstract view model for a contact that has home, work and cell numbers plus a full collection of
 * numbers. Call and SignMail commands take an optional string parameter "Cell", "Home" or "Work"
 * to pick one of the three numbers. They fall back to the model's default dial string when that
 * parameter is absent, unknown, or names a number that is not set. Usage telemetry is recorded
 * before each action is handed on, blocked status is recomputed on every read from the blocked
 * callers list, and subclasses supply the DialSource attached to calls and SignMail.
 */
using Common;
using Common.ViewModels;
using gardaLia.Engine;

using gardaLia.Managers;
using gardaLia.Views.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace gardaLia.ViewModels.Phonebook
{
    public abstract class ContactVM : CallListItemVM
    {
        #region Private Members

        /// <summary>
        /// Backing fields for the three named numbers and the full collection; each setter compares
        /// with != and raises a change notification only when the value differs, so reassigning the
        /// same instance is silent.
        /// </summary>
        private ContactPhoneNumber _homeNumber;
        private ContactPhoneNumber _workNumber;
        private ContactPhoneNumber _cellNumber;
        private ViewModelCollection<ContactPhoneNumber> _contactPhoneNumbers;
        
        #endregion Private Members

        #region Constructor

        public ContactVM() { }

        #endregion Constructor

        #region Public Members

        /// <summary>
        /// The home number of a contact to be dialed from.
        /// </summary>
        public ContactPhoneNumber HomeNumber
        {
            get { return _homeNumber; }
            set
            {
                if (_homeNumber != value)
                {
                    _homeNumber = value;
                    OnPropertyChanged("HomeNumber");
                }
            }
        }

        /// <summary>
        /// The work number of a contact to be dialed from.
        /// </summary>
        public ContactPhoneNumber WorkNumber
        {
            get { return _workNumber; }
            set
            {
                if (_workNumber != value)
                {
                    _workNumber = value;
                    OnPropertyChanged("WorkNumber");
                }
            }
        }

        /// <summary>
        /// The cell number of a contact to be dialed from.
        /// </summary>
        public ContactPhoneNumber CellNumber
        {
            get { return _cellNumber; }
            set
            {
                if (_cellNumber != value)
                {
                    _cellNumber = value;
                    OnPropertyChanged("CellNumber");
                }
            }
        }

        /// <summary>
        /// All phone numbers associated with a contact.
        /// </summary>
        public ViewModelCollection<ContactPhoneNumber> ContactPhoneNumbers
        {
            get { return _contactPhoneNumbers; }
            set
            {
                if (_contactPhoneNumbers != value)
                {
                    _contactPhoneNumbers = value;
                    OnPropertyChanged("ContactPhoneNumbers");
                }
            }
        }

        /// <summary>
        /// A combined string of all of the items that could be searched on for a contact.
        /// </summary>
        /// <returns>a string containing a contacts name and associated numbers.</returns>
        public override string GetContactFilter()
        {
            // Builds the name, then the formatted home, work and cell numbers in that order, each
            // followed by a space. For a name "Ann" with only a cell number set, the result is
            // "Ann", one space and the formatted cell number, because Trim drops the final space.
            // Numbers held only in ContactPhoneNumbers are not read here, and with no model the
            // filter is empty.
            var sb = new StringBuilder();

            if (model != null)
            {
                sb.Append(model.Name);
                sb.Append(" ");

                if (HomeNumber != null)
                {
                    sb.Append(TextUtilities.FormatDialString(HomeNumber.DialString));
                    sb.Append(" ");
                }
                if (WorkNumber != null)
                {
                    sb.Append(TextUtilities.FormatDialString(WorkNumber.DialString));
                    sb.Append(" ");
                }
                if (CellNumber != null)
                {
                    sb.Append(TextUtilities.FormatDialString(CellNumber.DialString));
                    sb.Append(" ");
                }

                return sb.ToString().Trim();
            }

            return String.Empty;
        }

        protected override void AddToBlockList(object param)
        {
            TelemetryManager.Instance.ContactsUsage("Contact blocked");
            base.AddToBlockList(param);
        }

        protected override void Delete(object param)
        {
            TelemetryManager.Instance.ContactsUsage("Contact deleted");
            base.Delete(param);
        }

        /// <summary>
        /// The string parameter selects a named number. If it is null, unrecognised, or names a
        /// number that is not set, control leaves the switch and the call goes to model's default
        /// dial string. Example: "Home" with HomeNumber null logs a double-click entry and dials
        /// the default.
        /// </summary>
        protected override void Call(object param) 
        {
            // Resolved once up front so every branch, including the fallback, passes the same
            // source.
            var dialSource = GetDialSource();
            
            switch (param as string)
            {
                case "Cell":
                    if (CellNumber != null)
                    {
                        TelemetryManager.Instance.ContactsUsage("Contact called - Cell context menu");
                        CallServicesModel.StartCall(CellNumber.DialString, model, dialSource, String.Empty);
                        return;
                    }
                    break;

                case "Home":
                    if (HomeNumber != null)
                    {
                        TelemetryManager.Instance.ContactsUsage("Contact called - Home context menu");
                        CallServicesModel.StartCall(HomeNumber.DialString, model, dialSource, String.Empty);
                        return;
                    }
                    break;

                case "Work":
                    if (WorkNumber!= null)
                    {
                        TelemetryManager.Instance.ContactsUsage("Contact called - Work context menu");
                        CallServicesModel.StartCall(WorkNumber.DialString, model, dialSource, String.Empty);
                        return;
                    }
                    break;
            }

            // Telemetry for the fallback path. For a default contact, a null parameter is logged
            // as a context-menu call and any non-null one as a double-click; for other contacts
            // every fallback is logged as a double-click.
            if (IsDefaultContact)
            {
                if (param == null)
                {
                    TelemetryManager.Instance.ContactsUsage("Default contact called - context menu");
                }
                else
                {
                    TelemetryManager.Instance.ContactsUsage("Default contact called - double click");
                }
            }
            else
            {
                TelemetryManager.Instance.ContactsUsage("Contact called - double click");
            }
            CallServicesModel.StartCall(model.GetDefaultDialString(), model, dialSource, String.Empty);

        }

        /// <summary>
        /// A non-null memo is logged before the switch, so a memo naming a missing number produces
        /// two telemetry entries: the memo one and the generic one written before the fallback
        /// send. Unlike Call, the dial source is fetched at each send.
        /// </summary>
        protected override void SendDirectSignMail(object param) 
        {
            var memo = param as string;
            if (memo != null)
            {
                TelemetryManager.Instance.ContactsUsage("Contact send SignMail - " + memo);

                switch (memo)
                {
                    case "Cell":
                        if (CellNumber != null)
                        {
                            CallServicesModel.SendSignMail(CellNumber.DialString, DisplayName, GetDialSource());
                            return;
                        }
                        break;

                    case "Home":
                        if (HomeNumber != null)
                        {
                            CallServicesModel.SendSignMail(HomeNumber.DialString, DisplayName, GetDialSource());
                            return;
                        }
                        break;

                    case "Work":
                        if (WorkNumber != null)
                        {
                            CallServicesModel.SendSignMail(WorkNumber.DialString, DisplayName, GetDialSource());
                            return;
                        }
                        break;
                }
            }
            TelemetryManager.Instance.ContactsUsage("Contact send SignMail");
            CallServicesModel.SendSignMail(model.GetDefaultDialString(), DisplayName, GetDialSource());
        }

        /// <summary>
        /// Enabled only if the base allows it. Without a parameter it stays enabled. With one, the
        /// contact needs more than one entry in ContactPhoneNumbers and the named number must be
        /// set, and any other name disables it. Example: a contact whose collection holds just a
        /// cell number gets false for "Cell", while the parameterless command remains enabled.
        /// </summary>
        protected override bool CanSendSignMail(object param)
        {
            if (!base.CanSendSignMail(param))
                return false;

            var memo = param as string;

            if (memo != null)
            {
                if (ContactPhoneNumbers.Count <= 1)
                    return false;

                switch (memo)
                {
                    case "Home":
                        return (HomeNumber != null);

                    case "Work":
                        return (WorkNumber != null);

                    case "Cell":
                        return (CellNumber != null);

                    default:
                        return false;
                }
            }
            return true;
        }

        protected override void Edit(object param) 
        {
            TelemetryManager.Instance.ContactsUsage("Contact edited");
            MainWindowPresenter.MainWindowVM.EditContact(ContactRepresentative.model);
        }

        /// <summary>
        /// Recomputed on every read: GroupBy plus Key yields the distinct dial strings in
        /// BlockedCallers, and the contact is blocked when any of its numbers matches one exactly.
        /// The setter ignores the assigned value and only raises a notification so bindings re-read
        /// this getter.
        /// </summary>
        public override bool IsBlocked
        {
          get
          {
            var blockedNumbers = CallListManager.Instance.BlockedCallers
              .GroupBy(blockedItem => blockedItem.DialString)
              .Select(dialString => dialString.Key);

            return ContactPhoneNumbers.Any(x => blockedNumbers.Contains(x.DialString));
          }
          set
          {
            OnPropertyChanged("IsBlocked");
          }
        }

        /// <summary>
        /// Confirmation is asked only when ItemId is positive. After the user confirms, blocked
        /// callers are joined to the contact's numbers on dial string, and each joined blocked item
        /// is deleted through CoreService. A blocked item is yielded once for every contact number
        /// sharing its dial string.
        /// </summary>
        protected async override void RemoveFromBlockList(object param)
        {
            TelemetryManager.Instance.ContactsUsage("Remove From Block List");
            var message = string.Format(Localize.GetString(LocalizationNames.BlockList_RemoveConfirm), DisplayName);
            var title = Localize.GetString(LocalizationNames.BlockList_Remove);
            if (ItemId > 0)
            {
                if (await MessageBoxEx.ShowConfirmation(message, title))
                {
                    var blockedItemsToDelete =
                      CallListManager.Instance.BlockedCallers
                      .Join(ContactPhoneNumbers,
                        item => item.DialString,
                        number => number.DialString,
                        (item, number) => item);

                    foreach (var item in blockedItemsToDelete)
                    {
                        CoreService.DeleteCallListItem(item.Model);
                    }
                }
            }

        }

        /// <summary>
        /// Tries home, then work, then mobile straight from the model and returns the first that is
        /// not null, empty or whitespace; only when all three fail does the base value apply.
        /// Example: home "  ", work "" and mobile "123" give "123".
        /// </summary>
        public override string GetDefaultDialString()
        {
            string Home = model.PhoneNumberGet(PhoneNumberType.Home); 
            if (!string.IsNullOrWhiteSpace(Home)) 
            { 
                return Home; 
            } 
            string Work = model.PhoneNumberGet(PhoneNumberType.Work); 
            if (!string.IsNullOrWhiteSpace(Work)) 
            { 
                return Work; 
            } 
            string Cell = model.PhoneNumberGet(PhoneNumberType.Mobile); 
            if (!string.IsNullOrWhiteSpace(Cell)) 
            { 
                return Cell; 
            } 
            return base.GetDefaultDialString();

        }
        #endregion Public Members

        #region Protected Members        
        protected override string GetDisplayName()
        {
            return model.Name;
        }

        /// <summary>
        /// Supplied by each subclass; Call and SendDirectSignMail pass it to CallServicesModel.
        /// </summary>
        protected abstract DialSource GetDialSource();

        #endregion

    }
}
