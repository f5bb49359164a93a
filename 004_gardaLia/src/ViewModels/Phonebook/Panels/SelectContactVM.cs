/*
 * Backs a contact picker. It shows an ungrouped contact list with double-click calling turned off.
 * Confirm passes the selected item to ContactSelected subscribers and then asks the host to close
 * through CloseRequested, while Cancel only asks to close.
 */
using System;
using Common.ViewModels;
using Lib = gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Phonebook;

namespace gardaLia.ViewModels.Phonebook.Panels
{
    public class SelectContactVM : ViewModelBase, Lib.IConfirmCancel
    {
        public SelectContactVM()
        {
            ContactList = new ContactListUngroupedVM(doubleClickToCall: false);
        }

        public event Action CloseRequested;

        public event Action<CallListItemVM> ContactSelected;

        private ContactListVM _contactList;
        public ContactListVM ContactList
        {
            get { return _contactList; }
            set
            {
                // this logic prevents unnecessary notification
                if (_contactList != value)
                {
                    _contactList = value;
                    OnPropertyChanged("ContactList");
                }
            }
        }

        #region IConfirmCancel Members

        public void Confirm(object param)
        {
            if (ContactSelected != null)
            {
                // Runs before RequestClose, so subscribers receive the selection before
                // CloseRequested fires.
                ContactSelected(ContactList.SelectedItem);
            }
            RequestClose();
        }

        public bool CanConfirm(object param)
        {
            // Confirm is enabled only when something is selected, so through the command
            // ContactSelected receives a non-null item.
            return ContactList.SelectedItem != null;
        }

        public void Cancel(object param)
        {
            RequestClose();
        }

        public bool CanCancel(object param)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// With no subscriber, nothing happens.
        /// </summary>
        private void RequestClose()
        {
            if (CloseRequested != null)
            {
                CloseRequested();
            }
        }
    }
}
