/*
 * Presents LDAP directory search results as a phone book list for dialing. The view model reads
 * the shared LDAP contacts list from CallListManager. It applies the base and local filters, sorts
 * by display name and inserts alphabet headers. It then ends the list with either a loading row or
 * an error row. Changing the filter, or displaying the loading row, asks the LDAP list to load,
 * and its ListUpdated event refreshes CallList and selects the first entry. Leaving the panel
 * clears the loaded contacts, and the ungrouped subclass emits one row per phone number instead of
 * one per contact.
 */
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.MainWindow;
using gardaLia.ViewModels.Phonebook.Items;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using gardaLia.ViewModels.Interfaces;


namespace gardaLia.ViewModels.Phonebook
{
    public class LdapContactsVM : PhoneBookListVM<CallListItemVM>, IDialSource, IItemDisplayName
    {
        /// <summary>
        /// Shared trailing row; when its control is loaded it triggers another load of the LDAP
        /// list.
        /// </summary>
        protected LoadingListItemVM loadingItem;

        public LdapContactsVM() : base(CallListManager.Instance.LdapContacts)
        {
            // Replaces the filter instance the base class created, so the text set through Filter
            // goes to this object.
            LocalFilter = new CallListItemFilter();
            
            // These three subscriptions are undone in Dispose; ListUpdated is how this class
            // refreshes, since BackingField_CollectionChanged is overridden to do nothing.
            CallListManager.Instance.LdapContacts.ListUpdated += LdapContacts_ListUpdated;
            EnabledUserSettingsVM.Instance.LdapEnabledChanged += OnLdapEnabledChanged;
            PropertyManager.LDAPDirectoryDisplayName.PropertyChanged += OnDirectoryDisplayNameChanged;

            IsVisible = EnabledUserSettingsVM.Instance.IsLdapEnabled;
            // Runs the handler once so DisplayText starts from the current directory name before
            // any change is raised.
            OnDirectoryDisplayNameChanged(this, new PropertyChangedEventArgs("Value"));

            loadingItem = new LoadingListItemVM(); 
            loadingItem.ControlLoaded += loadingItem_ControlLoaded;
        }

        private void OnLdapEnabledChanged(bool isLdapEnabled)
        {
            IsVisible = EnabledUserSettingsVM.Instance.IsLdapEnabled;
        }

        protected override bool CallListWhereClause(CallListItemVM x)
        {
            return base.CallListWhereClause(x) && LocalFilter.CallListFilter(x);
        }

        public override IEnumerable<object> CallList
        {
            get
            {
                // We need to hold this lock when enumerating
                HashSet<string> set = new HashSet<string>();
                // Because this is an iterator, the lock stays held across each yield return until
                // enumeration finishes or the enumerator is disposed.
                lock (CallListManager.Instance.LdapContacts.ListItems) 
                {
                    foreach (var item in CallListManager.Instance.LdapContacts.ListItems.Where(CallListWhereClause).OrderBy(x=>x.DisplayName))
                    {
                        if (!LocalFilter.CallListFilter(item))
                            continue;

                        // A header comes before the first item of each group in name order: Adam,
                        // Anna, Bob in groups A, A, B yield A, Adam, Anna, B, Bob. Items with a
                        // blank group get no header.
                        if (!set.Contains(item.AlphabetGroup) && !string.IsNullOrWhiteSpace(item.AlphabetGroup))
                        {
                            set.Add(item.AlphabetGroup);
                            yield return new CallAlphabetGroupVM(item.AlphabetGroup, item.AlphabetGroup);
                        }

                        yield return item;
                    }

                    // The loading row appears while NoMoreResults is false and no error is set,
                    // and the error row appears whenever an error is set. Once NoMoreResults is
                    // true and there is no error, nothing is added.
                    if (!CallListManager.Instance.LdapContacts.NoMoreResults && CallListManager.Instance.LdapContacts.Error == null)
                    {
                        yield return loadingItem;
                    }
                    else if (CallListManager.Instance.LdapContacts.Error != null)
                    {
                        yield return GetErrorItem(CallListManager.Instance.LdapContacts.Error.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Maps an LDAP error to a localized row; the invalid-credentials and generic messages
        /// insert the directory DisplayText, and only the generic case uses Error level.
        /// </summary>
        protected ErrorListItemVM GetErrorItem(LdapContactsManagerVM.LdapErrors ldapErrors)
        {
            switch (ldapErrors)
            {
                case LdapContactsManagerVM.LdapErrors.InvalidCredentials:
                    return new ErrorListItemVM(string.Format(Localize.GetString(LocalizationNames.LDAP_LOGIN_INVALID), this.DisplayText), ErrorListItemVM.ErrorLevel.Warning);
                case LdapContactsManagerVM.LdapErrors.CouldNotConnect:
                    return new ErrorListItemVM(Localize.GetString(LocalizationNames.LDAP_LOGIN_COULDNOTCONNECT), ErrorListItemVM.ErrorLevel.Warning);
                default:
                case LdapContactsManagerVM.LdapErrors.Generic:
                    return new ErrorListItemVM(string.Format(Localize.GetString(LocalizationNames.LDAP_LOGIN_UNKNOWN), this.DisplayText), ErrorListItemVM.ErrorLevel.Error);
            }                
        }

        protected override void BackingField_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The base class handling is not needed for LDAP
        }

        /// <summary>
        /// Runs from the base Filter setter before LocalFilter receives the new text, and starts a
        /// load of the LDAP list.
        /// </summary>
        protected override void OnFilterChanged(string value)
        {
            CallListManager.Instance.LdapContacts.Load();
        }
        
        public override void Dispose()
        {
            base.Dispose();
            CallListManager.Instance.LdapContacts.ListUpdated -= LdapContacts_ListUpdated;
            EnabledUserSettingsVM.Instance.LdapEnabledChanged -= OnLdapEnabledChanged;
            PropertyManager.LDAPDirectoryDisplayName.PropertyChanged -= OnDirectoryDisplayNameChanged;
        }

        private void OnDirectoryDisplayNameChanged(object sender, PropertyChangedEventArgs e)
        {
            this.DisplayText = PropertyManager.LDAPDirectoryDisplayName.Value;
        }    

        /// <summary>
        /// Re-reads CallList and selects its first contact; SelectFirstItem passes log false, so
        /// Selected is not called.
        /// </summary>
        private void LdapContacts_ListUpdated()
        {
            OnPropertyChanged("CallList");
            SelectFirstItem();
        }

        private void loadingItem_ControlLoaded()
        {
            CallListManager.Instance.LdapContacts.Load();
        }

        /// <summary>
        /// Returns null rather than an empty string when nothing is selected.
        /// </summary>
        public override string UnformattedPhoneNumber
        {
            get
            {
                if (SelectedItem != null)
                    return SelectedItem.DialString;

                return null;
            }
        }

        /// <summary>
        /// When this panel loses selection the loaded LDAP contacts are cleared.
        /// </summary>
        internal override void OnSelectedChanged()
        {
            if (!IsSelected)
            {
                CallListManager.Instance.LdapContacts.Clear();
            }
        }

        protected override void SearchUsed()
        {
            TelemetryManager.Instance.LdapUsage("LDAP Search Used");
        }

        public DialSource DialSource
        {
            get { return DialSource.LDAP; }
        }

        public override string ItemDisplayName
        {
            get { return SelectedItem?.DisplayName; }
        }
    }

    /// <summary>
    /// Version of LdapContactsVM that splits each contact's phone numbers into separate entries.
    /// </summary>
    public class LdapContactsUngroupedVM : LdapContactsVM
    {
        /// <summary>
        /// Same flow as the base CallList, but each contact's numbers become separate rows; the
        /// local filter is applied only through CallListWhereClause.
        /// </summary>
        public override IEnumerable<object> CallList
        {
            get
            {
                // We need to hold this lock when enumerating
                HashSet<string> set = new HashSet<string>();
                lock (CallListManager.Instance.LdapContacts.ListItems)
                {
                    // Cast throws if an item is not an LdapContactVM.
                    foreach (var item in CallListManager.Instance.LdapContacts.ListItems.Cast<LdapContactVM>().Where(CallListWhereClause).OrderBy(x => x.DisplayName))
                    {
                        if (!set.Contains(item.AlphabetGroup) && !string.IsNullOrWhiteSpace(item.AlphabetGroup))
                        {
                            set.Add(item.AlphabetGroup);
                            yield return new CallAlphabetGroupVM(item.AlphabetGroup, item.AlphabetGroup);
                        }

                        // A contact with two numbers yields two rows with the same name, each
                        // carrying one number and its DialString. A contact with no numbers yields
                        // no row, though its group header may still appear.
                        foreach (var number in item.ContactPhoneNumbers)
                        {
                            CallListItem listItem = new CallListItem { ContactPhoneNumbers = new List<ContactPhoneNumber> { number }, DialString = number.DialString, Name = item.DisplayName };                            
                            yield return new LdapContactVM(listItem);
                        }
                    }

                    if (!CallListManager.Instance.LdapContacts.NoMoreResults && CallListManager.Instance.LdapContacts.Error == null)
                    {
                        yield return loadingItem;
                    }
                    else if (CallListManager.Instance.LdapContacts.Error != null)
                    {
                        yield return GetErrorItem(CallListManager.Instance.LdapContacts.Error.Value);
                    }
                }
            }
        }
    }
}
