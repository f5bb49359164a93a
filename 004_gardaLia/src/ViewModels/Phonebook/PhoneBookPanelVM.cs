/*
 * Navigation-panel view model for the phonebook, owning four lists: contacts, blocked callers,
 * favorites and LDAP. CallItemLists holds the lists currently offered, ordered favorites (when
 * enabled), contacts, LDAP (when enabled), blocked. The user-settings events insert or remove the
 * favorites and LDAP lists at runtime. CurrentList chooses the shown list. A change to
 * CurrentList, or to any list's SelectedItem, goes through UpdateDetailsPanel, which builds a
 * details panel matching that list only when it is the current one. Commands open editors for a
 * new contact or blocked number. The Select*Item methods move selection into a given list, or
 * clear the main window's details panel on null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.MainWindow;
using gardaLia.ViewModels.Settings;
using gardaLia.Views;
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;
using System;

namespace gardaLia.ViewModels.Phonebook
{
    public class PhoneBookPanelVM : PanelVM
    {
        public PhoneBookPanelVM(DetailsPanelVM defaultDetailsPanel)
            : base(defaultDetailsPanel)
        {
            Icon = IconTypes.MenuPhonebook;
            DisplayText = Localize.GetString(LocalizationNames.View_Phonebook);
            AutomationID = "NavPhonebook";

            string blockListCommonAllText = Localize.GetString(LocalizationNames.BlockList_Common_All);
            blockedList = new BlockedCallersVM() 
            { 
                Icon = IconTypes.MenuBlockedList, 
                DisplayText = blockListCommonAllText 
            };

            string phoneBookCommonAllText = Localize.GetString(LocalizationNames.PhoneBook_Common_All);
            // Only the contacts list gets AllowContactDeletion set here.
            contactList = new ContactListVM(true)
            {
                Icon = IconTypes.MenuAddressBook,
                DisplayText = phoneBookCommonAllText,
                AllowContactDeletion = true
            };

            string favoritesCommonAllText = Localize.GetString(LocalizationNames.Favorites_Common_All);
            favoritesList = new FavoriteContactsVM()
            {
                Icon = IconTypes.MenuFavoriteList,
                DisplayText = favoritesCommonAllText
            };

            // The LDAP list gets no DisplayText here, which is why CurrentList logs a fixed "LDAP"
            // label for it.
            ldapList = new LdapContactsVM() { Icon = IconTypes.MenuPhonebook };

            EnabledUserSettingsVM.Instance.LdapEnabledChanged += OnLdapEnabledChanged;
            EnabledUserSettingsVM.Instance.FavoritesEnabledChanged += IsFavoritesEnabledChanged;
            
            // All four lists share one handler that reacts only to SelectedItem changes.
            blockedList.PropertyChanged += ListPropertyChanged;
            contactList.PropertyChanged += ListPropertyChanged;
            favoritesList.PropertyChanged += ListPropertyChanged;
            ldapList.PropertyChanged += ListPropertyChanged;

            // The initial order is contacts then blocked. The settings handlers below insert
            // favorites at the front and LDAP just before blocked. With both enabled, the order is
            // favorites, contacts, LDAP, blocked.
            CallItemLists = new ViewModelCollection<PhoneBookListBaseVM>();
            CallItemLists.Add(contactList);
            CallItemLists.Add(blockedList);


            // Runs both handlers with the current settings to build the initial collection. This
            // must follow the Add of blockedList, because the LDAP insertion position is taken
            // from its index.
            IsFavoritesEnabledChanged(EnabledUserSettingsVM.Instance.IsFavoritesEnabled);
            OnLdapEnabledChanged(EnabledUserSettingsVM.Instance.IsLdapEnabled);

            // Starts on the first offered list (favorites if enabled, otherwise contacts). The
            // field is set directly, so no telemetry fires, and the details panel is updated
            // explicitly.
            _currentList = CallItemLists.FirstOrDefault();
            UpdateDetailsPanel(_currentList);

            ShowAddContactCommand = new RelayCommand(ShowAddContact);
            ShowAddBlockNumberCommand = new RelayCommand(ShowAddBlockNumber);
        }

        /// <summary>
        /// Idempotent add or remove, so repeated notifications cannot duplicate the entry.
        /// ForceRefresh runs even when nothing changed.
        /// </summary>
        private void IsFavoritesEnabledChanged(bool isFavoritesEnabled)
        {
            if (isFavoritesEnabled)
            {
                if (!CallItemLists.Contains(favoritesList))
                {
                    CallItemLists.Insert(0, favoritesList);
                }
            }
            else
            {
                if (CallItemLists.Contains(favoritesList))
                {
                    CallItemLists.Remove(favoritesList);
                }
            }
            CallItemLists.ForceRefresh();

        }

        private void OnLdapEnabledChanged(bool isLdapEnabled)
        {
            // Reads the setting from EnabledUserSettingsVM rather than the isLdapEnabled argument.
            if (EnabledUserSettingsVM.Instance.IsLdapEnabled)
            {
                if (!CallItemLists.Contains(ldapList))
                {
                    // Inserting at blocked's own index places LDAP immediately before blocked and
                    // after contacts.
                    var index = CallItemLists.IndexOf(blockedList);
                    CallItemLists.Insert(index, ldapList);
                }
            }
            else
            {
                if (CallItemLists.Contains(ldapList))
                {
                    CallItemLists.Remove(ldapList);
                }
            }
            CallItemLists.ForceRefresh();
        }

        private void ListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItem")
            {
                UpdateDetailsPanel(sender as PhoneBookListBaseVM);
            }
        }
        private BlockedCallersVM blockedList;
        private ContactListVM contactList;
        private FavoriteContactsVM favoritesList;
        private LdapContactsVM ldapList;

        /// <summary>
        /// Requests from lists other than CurrentList are ignored, so selection changes in a hidden
        /// list never replace the visible details panel. Lists are told apart by generic type:
        /// CallListItemVM lists (blocked, contacts, LDAP) versus FavoriteVM lists, and then by
        /// reference.
        /// </summary>
        private void UpdateDetailsPanel(PhoneBookListBaseVM list)
        {
            if (CurrentList == list)
            {
                if (list == null)
                {
                    DetailsPanel = null;
                }
                else if (list is PhoneBookListVM<CallListItemVM>)
                {
                    PhoneBookListVM<CallListItemVM> phoneBookListVM = (PhoneBookListVM<CallListItemVM>)list;

                    if (phoneBookListVM.SelectedItem == null)
                    {
                        DetailsPanel = null;
                    }
                    else if (phoneBookListVM == blockedList)
                    {
                        DetailsPanel = new BlockedContactDetailsPanelVM(phoneBookListVM.SelectedItem);
                    }
                    else if (phoneBookListVM == contactList)
                    {
                        // If an EditContactDetailsPanelVM is already open for this same item, it
                        // is kept rather than replaced by a ContactDetailsVM.
                        if (!(DetailsPanel is EditContactDetailsPanelVM && ((EditContactDetailsPanelVM)DetailsPanel).CallListItem == phoneBookListVM.SelectedItem))
                        {
                            DetailsPanel = new ContactDetailsVM(phoneBookListVM.SelectedItem);
                        }
                    }
                    else if (phoneBookListVM == ldapList)
                    {
                        // An LDAP selection that is not an LdapContactVM leaves no details panel.
                        LdapContactVM ldapContact = phoneBookListVM.SelectedItem as LdapContactVM;
                        if (ldapContact != null)
                        {
                            DetailsPanel = new LdapContactDetailsPanelVM(ldapContact);
                        }
                        else
                        {
                            DetailsPanel = null;
                        }
                    }
                }
                else if (list is PhoneBookListVM<FavoriteVM>)
                {
                    PhoneBookListVM<FavoriteVM> favoriteList = (PhoneBookListVM<FavoriteVM>)list;

                    if (favoriteList == favoritesList)
                    {
                        if (favoriteList.SelectedItem != null)
                        {
                            // A favorite that is a contact opens its ContactRepresentative;
                            // otherwise it opens its DirectoryRepresentative. If the needed
                            // representative is missing, ClearSelectedItem is called and
                            // DetailsPanel is not set here.
                            if (favoriteList.SelectedItem.Model.IsContact() == true)
                            {
                                if (favoriteList.SelectedItem.ContactRepresentative != null)
                                {
                                    DetailsPanel = new ContactDetailsVM(favoriteList.SelectedItem.ContactRepresentative);
                                }
                                else
                                {
                                    ClearSelectedItem();
                                }
                            }
                            else
                            {
                                if (favoriteList.SelectedItem.DirectoryRepresentative != null)
                                {
                                    DetailsPanel = new LdapContactDetailsPanelVM(favoriteList.SelectedItem.DirectoryRepresentative);
                                }
                                else
                                {
                                    ClearSelectedItem();
                                }
                            }
                        }
                        else
                        {
                            DetailsPanel = null;
                        }
                    }
                }
            }
        }

        public ViewModelCollection<PhoneBookListBaseVM> CallItemLists { get; set; }

        private PhoneBookListBaseVM _currentList;
        public PhoneBookListBaseVM CurrentList
        {
            get { return _currentList; }
            set
            {
                // Re-assigning the same list does nothing. The details panel is rebuilt before
                // CurrentList listeners are notified.
                if (_currentList != value)
                {
                    _currentList = value;
                    if (_currentList != null)
                    {
                        if(_currentList == ldapList)
                        {
                            TelemetryManager.Instance.PhonebookUsage("LDAP");
                        }
                        else
                        {
                            TelemetryManager.Instance.PhonebookUsage(_currentList.DisplayText);
                        }
                    }

                    UpdateDetailsPanel(CurrentList);
                    OnPropertyChanged("CurrentList");
                }
            }
        }

        public ICommand ShowAddBlockNumberCommand { get; set; }
        public ICommand ShowAddContactCommand { get; set; }

        /// <summary>
        /// Telemetry is recorded before the limit check, so it also counts clicks that end at the
        /// limit.
        /// </summary>
        async private void ShowAddContact(object param)
        {
            TelemetryManager.Instance.PhonebookUsage("New Contact Clicked");
            // New contacts are allowed only while all contacts, whatever the search filter, are
            // below CoreServicesModel.ContactLimit; at the limit an error box is shown.
            if (contactList.TotalItemCount < CoreServicesModel.ContactLimit)
            {
                // The editor receives this panel and is shown as the details panel; no selection
                // changes.
                DetailsPanel = new EditContactDetailsPanelVM(this)
                {
                    IsNewContact = true
                };
            }
            else
            {
                var contactCreateLimitTitle = Localize.GetString(LocalizationNames.Contact_Create);
                var contactCreateLimitMessage = Localize.GetString(LocalizationNames.ContactCreateLimit);

                // At the limit, DetailsPanel is left as it was.
                await MessageBoxEx.ShowError(contactCreateLimitTitle, contactCreateLimitMessage);
            }
        }

        /// <summary>
        /// Unlike new contacts, blocked numbers have no count limit here.
        /// </summary>
        private void ShowAddBlockNumber(object param)
        {
            TelemetryManager.Instance.PhonebookUsage("Block Contact Clicked");
            DetailsPanel = new EditBlockedContactDetailsPanelVM(this)
            {
                IsNewContact = true
            };
        }

        /// <summary>
        /// Clears selection in favorites, contacts and blocked; the LDAP list's selection is left
        /// untouched.
        /// </summary>
        internal void ClearSelectedItem()
        {
            favoritesList.SelectedItem = null;
            contactList.SelectedItem = null;
            blockedList.SelectedItem = null;
        }

        /// <summary>
        /// The item is selected before CurrentList is switched, so UpdateDetailsPanel sees the new
        /// item. If contacts is already current, the setter returns early and the panel update
        /// depends on the list's own SelectedItem notification.
        /// </summary>
        internal void SelectContactsItem(ContactVM updatedItem)
        {
            if (updatedItem != null)
            {
                contactList.SelectedItem = updatedItem;
                CurrentList = contactList;
            }
            else
            {
                MainWindowPresenter.MainWindowVM.ClearDetailsPanel();
            }
        }

        internal void SelectFavoriteItem(FavoriteVM updatedItem)
        {
            if (updatedItem != null)
            {
                favoritesList.SelectedItem = updatedItem;
                CurrentList = favoritesList;
            }
            else
            {
                MainWindowPresenter.MainWindowVM.ClearDetailsPanel();
            }
        }

        internal void SelectBlockedItem(BlockListItemVM updatedItem)
        {
            if (updatedItem != null)
            {
                blockedList.SelectedItem = updatedItem;
                CurrentList = blockedList;
            }
            else
            {
                MainWindowPresenter.MainWindowVM.ClearDetailsPanel();
            }
        }

        /// <summary>
        /// If settings removed the current list (for example favorites disabled), this falls back
        /// to the first offered list. Contacts and blocked are never removed here, so First()
        /// always has an entry. Opening the panel also clears the search filter.
        /// </summary>
        internal override void OnSelectedChanged()
        {
            if (IsSelected)
            {
                if (!CallItemLists.Contains(CurrentList))
                {
                    CurrentList = CallItemLists.First();
                }
                CurrentList.Filter = string.Empty;
            }
        }

        /// <summary>
        /// Disposes all four lists after the base panel, then drops the handlers attached in the
        /// constructor.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            blockedList.Dispose();
            contactList.Dispose();
            favoritesList.Dispose();
            ldapList.Dispose();

            blockedList.PropertyChanged -= ListPropertyChanged;
            contactList.PropertyChanged -= ListPropertyChanged;
            EnabledUserSettingsVM.Instance.LdapEnabledChanged -= OnLdapEnabledChanged;
            EnabledUserSettingsVM.Instance.FavoritesEnabledChanged -= IsFavoritesEnabledChanged;
        }
    }
}
