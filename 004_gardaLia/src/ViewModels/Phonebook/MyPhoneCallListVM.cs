/*
 * Offers the user's other ready ring-group phones as dial targets. The constructor reads the
 * ring-group members once and keeps only those in Ready state whose local number differs from the
 * user's own. It then wraps them and preselects the first one.
 */
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.MainWindow;
using gardaLia.ViewModels.Phonebook.Items;
using System;
using System.Collections.Generic;
using System.Linq;


namespace gardaLia.ViewModels.Phonebook
{
    public class MyPhoneCallListVM : PanelVM, IUnformattedPhoneNumber, IDialSource, IItemDisplayName
    {
        private ViewModelCollection<MyPhoneCallListItemVM> _myPhoneItems;
        private MyPhoneCallListItemVM _selectedMyPhoneItem;


        public MyPhoneCallListVM() : base(null)
        {
            string localNumber = CoreServicesModel.UserAccountInfo.LocalNumber;
            IEnumerable<MyPhoneCallListItemVM> items = CoreServicesModel
                .RingGroupItemsGet()
                .Where(item => item.State == RingGroupMemberState.Ready && item.LocalNumber != localNumber)
                .Select(item => new MyPhoneCallListItemVM(item));
            MyPhoneItems = new ViewModelCollection<MyPhoneCallListItemVM>(items);
            // Null when no other phone qualifies, which makes UnformattedPhoneNumber empty and
            // ItemDisplayName null.
            SelectedMyPhoneItem = MyPhoneItems.FirstOrDefault();
        }

        public ViewModelCollection<MyPhoneCallListItemVM> MyPhoneItems
        {
            get { return _myPhoneItems; }
            set
            {
                if (_myPhoneItems != value)
                {
                    _myPhoneItems = value;
                    OnPropertyChanged(nameof(MyPhoneItems));
                }
            }
        }

        public MyPhoneCallListItemVM SelectedMyPhoneItem
        {
            get { return _selectedMyPhoneItem; }
            // The two change events fire before the property notification, so their listeners
            // already see the new item when they read UnformattedPhoneNumber or ItemDisplayName.
            set
            {
                if (_selectedMyPhoneItem != value)
                {
                    _selectedMyPhoneItem = value;
                    UnformattedPhoneNumberChanged?.Invoke();
                    ItemDisplayNameChanged?.Invoke();
                    OnPropertyChanged(nameof(SelectedMyPhoneItem));
                }
            }
        }

        public string UnformattedPhoneNumber
        {
            // Empty string, not null, when nothing is selected.
            get { return SelectedMyPhoneItem == null ? string.Empty : SelectedMyPhoneItem.UnformattedPhoneNumber; }
        }

        public DialSource DialSource
        {
            get { return DialSource.MyPhone; }
        }

        public string ItemDisplayName
        {
            get { return SelectedMyPhoneItem?.Description; }
        }

        /// <summary>
        /// Both events are raised only by the SelectedMyPhoneItem setter.
        /// </summary>
        public event Action UnformattedPhoneNumberChanged;
        public event Action ItemDisplayNameChanged;
    }
}
