/*
 * Builds a tabbed picker of phone number sources and forwards the selected tab's number, name and
 * dial source through its own interfaces. The dial pad, contacts and call history tabs are added
 * every time. The favorites, myPhone and directory tabs are added only when the user settings
 * allow them, and all tabs are kept sorted by list type. Changing the selection raises the number
 * and name change events, while a tab's own change events are forwarded only while that tab is
 * selected. The window base creates the selection and disposes it along with itself.
 */
using System;
using System.Linq;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.MainWindow;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.Settings;
using SelectionListType = gardaLia.ViewModels.Phonebook.PhoneNumberSelectionItemVM.SelectionListType;

namespace gardaLia.ViewModels
{
    /// <summary>
    /// Base of the windows that ask for a phone number: typed on a dial pad or picked from
    /// favorites, myPhone, contacts, the directory or call history.
    /// </summary>
    public abstract class PhoneNumberSelectionWindowVM : ViewModelBase
    {
        protected PhoneNumberSelectionWindowVM()
        {
            // Created once per window and disposed in the window's Dispose.
            PhoneNumberSelection = new PhoneNumberSelectionVM();
        }

        public event Action CloseRequested;

        public PhoneNumberSelectionVM PhoneNumberSelection { get; private set; }

        protected void RequestClose()
        {
            CloseRequested?.Invoke();
        }

        public override void Dispose()
        {
            base.Dispose();
            // The selection in turn disposes each tab's content.
            PhoneNumberSelection.Dispose();
        }
    }

    /// <summary>
    /// The number sources as tabs; the number, name and dial source are those of the selected tab.
    /// </summary>
    public class PhoneNumberSelectionVM : ViewModelBase, IUnformattedPhoneNumber, IDialSource, IItemDisplayName
    {
        private PhoneNumberSelectionItemVM _selectedList;
        /// <summary>
        /// Starts true, in line with the constructor, which adds the myPhone tab whenever the user
        /// is in a myPhone group.
        /// </summary>
        private bool _showMyPhoneList = true;

        public PhoneNumberSelectionVM()
        {
            EnabledUserSettingsVM settings = EnabledUserSettingsVM.Instance;
            Lists = new ViewModelCollection<PhoneNumberSelectionItemVM>();
            AddList(new DialPadVM(), SelectionListType.DialPad);
            if (settings.IsFavoritesEnabled)
                AddList(new FavoriteContactsVM(), SelectionListType.Favorites);
            if (settings.IsInMyPhoneGroup)
                AddList(new MyPhoneCallListVM(), SelectionListType.MyPhone);
            AddList(new ContactListVM(false), SelectionListType.Contacts);
            if (settings.IsLdapEnabled)
                AddList(new LdapContactsVM(), SelectionListType.Ldap);
            AddList(new CallHistoryPanelVM(null), SelectionListType.CallHistory);
            // Selects whichever tab sorts first by list type order.
            SelectedList = Lists.First();
        }

        public ViewModelCollection<PhoneNumberSelectionItemVM> Lists { get; private set; }

        public PhoneNumberSelectionItemVM SelectedList
        {
            get { return _selectedList; }
            set
            {
                if (_selectedList != value)
                {
                    // The old tab is cleared before the new one is marked, so at most one tab has
                    // IsSelected set.
                    if (_selectedList != null)
                        _selectedList.IsSelected = false;
                    _selectedList = value;
                    if (_selectedList != null)
                        _selectedList.IsSelected = true;
                    OnPropertyChanged("SelectedList");
                    // A different tab means a different number and name, so both forwarded events
                    // fire even though no tab's own values changed.
                    UnformattedPhoneNumberChanged?.Invoke();
                    ItemDisplayNameChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// Whether the user's other myPhone devices are offered; turning it off drops that tab.
        /// </summary>
        public bool ShowMyPhoneList
        {
            get { return _showMyPhoneList; }
            set
            {
                if (_showMyPhoneList != value)
                {
                    _showMyPhoneList = value;
                    // Null when the tab is absent, either because it was removed earlier or
                    // because the user is not in a myPhone group.
                    PhoneNumberSelectionItemVM myPhone = Lists.FirstOrDefault(l => l.ListType == SelectionListType.MyPhone);
                    if (!value && myPhone != null)
                    {
                        // Moving the selection first keeps SelectedList from pointing at a tab
                        // that is no longer in Lists.
                        if (SelectedList == myPhone)
                            SelectedList = Lists.First();
                        Lists.Remove(myPhone);
                    }
                    else if (value && myPhone == null && EnabledUserSettingsVM.Instance.IsInMyPhoneGroup)
                    {
                        // Re-adding also requires the myPhone group setting. Without it the flag
                        // turns on but no tab appears.
                        AddList(new MyPhoneCallListVM(), SelectionListType.MyPhone);
                    }
                    OnPropertyChanged("ShowMyPhoneList");
                }
            }
        }

        private void AddList(PanelVM list, SelectionListType listType)
        {
            // The cast requires every list passed in to implement IUnformattedPhoneNumber. A list
            // that does not will throw InvalidCastException.
            PhoneNumberSelectionItemVM item = new PhoneNumberSelectionItemVM((IUnformattedPhoneNumber)list)
            {
                ListType = listType,
                Order = (int)listType
            };
            // Each handler captures its own tab and checks the selection when the event fires. A
            // background tab that changes its number therefore raises nothing here.
            item.UnformattedPhoneNumberChanged += () => { if (item == SelectedList) UnformattedPhoneNumberChanged?.Invoke(); };
            item.ItemDisplayNameChanged += () => { if (item == SelectedList) ItemDisplayNameChanged?.Invoke(); };
            // The insert index is the count of leading tabs with a lower order, which keeps Lists
            // sorted. For example, orders 0, 3, 5 and a new 4 give index 2. A tab with an equal
            // order goes after the existing ones.
            int index = Lists.TakeWhile(l => l.Order < item.Order).Count();
            Lists.Insert(index, item);
        }

        public event Action UnformattedPhoneNumberChanged;

        public string UnformattedPhoneNumber
        {
            // Null when no tab is selected.
            get { return SelectedList?.UnformattedPhoneNumber; }
        }

        public event Action ItemDisplayNameChanged;

        public string ItemDisplayName
        {
            get { return SelectedList?.ItemDisplayName; }
        }

        public DialSource DialSource
        {
            // With no tab selected the source is Unknown rather than null.
            get { return SelectedList != null ? SelectedList.DialSource : DialSource.Unknown; }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Each tab's content is disposed here, since the tab wrappers themselves are not.
            foreach (PhoneNumberSelectionItemVM list in Lists)
                list.Content.Dispose();
        }
    }
}
